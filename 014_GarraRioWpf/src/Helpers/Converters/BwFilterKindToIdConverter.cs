/*
 * Builds an identifier by appending the value's text to "traceFilterBwItem". A null value appends
 * nothing, leaving just the prefix.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BwFilterKindToIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            return $"traceFilterBwItem{value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
