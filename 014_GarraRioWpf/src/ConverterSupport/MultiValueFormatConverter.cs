/*
 * Formats a two-value multi-binding, using the first value as a composite format string and the
 * second as its single argument; converting back is not supported.
 */
namespace ConverterSupport
{
    using System;
    using System.Windows.Data;
    using System.Globalization;

    internal sealed class MultiValueFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Length == 2)
            {
                if (value[0] is string)
                {
                    if (value[1] is string)
                    {
                        return string.Format(value[0].ToString(), value[1]);
                    }
                }
            }

            // Any other count of values or a non-string value, including a null argument, yields
            // null.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
