using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// A number becomes its negative (e.g. an offset drawn the other way); any other value passes
    /// unchanged.
    /// </summary>
    internal sealed class NegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is double d ? -d : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }
}
