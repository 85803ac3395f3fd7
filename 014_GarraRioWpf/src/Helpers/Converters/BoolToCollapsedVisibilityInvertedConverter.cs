/*
 * Maps true to Collapsed and false to Visible for a one-way binding. Null and any non-bool value
 * leave the element visible, so an unresolved binding shows it, and writing back throws
 * InvalidOperationException.
 */
namespace GarraRio.Wpf.Helpers.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    internal sealed class BoolToCollapsedVisibilityInvertedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
            {
                return Visibility.Visible;
            }

            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
