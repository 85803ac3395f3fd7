/*
 * Chooses a border width from a selection flag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class IsSelectedToBorderThicknessConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Falls back to 1 unless the value is a bool and the parameter is a number string;
            // with parameter "2", true gives 2 and false gives 1.
            if (value is not bool || parameter is not string borderOffset || !Double.TryParse(borderOffset, out double offset))
                return 1;

            return (bool)value ? offset : 1D;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
