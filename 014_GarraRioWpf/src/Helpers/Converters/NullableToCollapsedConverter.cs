/*
 * Collapses an element when its bound value is null and shows it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class NullableToCollapsedConverter : IValueConverter
    {
        /// <summary>
        /// Only null collapses; false, 0 and an empty string all count as present and show.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
           => value == null ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
