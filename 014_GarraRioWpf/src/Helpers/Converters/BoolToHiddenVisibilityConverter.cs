/*
 * Inverts a bool into visibility: true hides the element with Hidden, so it keeps its layout
 * space, while false, null or a non-bool value leaves it Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToHiddenVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            var boolValue = value as bool?;
            return boolValue != null
                ? (boolValue == true ? Visibility.Hidden : Visibility.Visible)
                : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new InvalidOperationException();
        }
    }
}
