/*
 * Picks one of two doubles according to a bool in a multi-binding: values[0] is the result for
 * true, values[1] is the flag and values[2] is the result for false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class FlagToDoubleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Too few inputs, or any input of the wrong type below, raises the same
            // ArgumentException. A boxed int such as 1 fails the double pattern just as null does.
            if (values.Length < 3)
            { throw new ArgumentException(StringVault.GetString(61178)); }

            if (values[1] is bool flag && values[0] is double valueWhenSet && values[2] is double valueWhenClear)
            {
                return flag ? valueWhenSet : valueWhenClear;
            }

            throw new ArgumentException(StringVault.GetString(61178));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
