/*
 * Makes a border 3 wide on every side when a bound validity flag is false, and 1 wide otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class IsValidToThicknessConverter : IValueConverter
    {
        private static readonly Thickness Invalid = new Thickness(3);
        private static readonly Thickness Valid = new Thickness(1);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an explicit false counts as invalid; true, null and non-bool values all get the
            // 1-wide thickness.
            return value is bool isValid && !isValid ? Invalid : Valid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
