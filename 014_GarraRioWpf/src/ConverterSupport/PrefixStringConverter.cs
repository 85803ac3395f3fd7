/*
 * Puts a fixed prefix, read once from StringVault, in front of a bound string for one-way display.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class PrefixStringConverter : IValueConverter
    {
        private static readonly string SelectAllPrefix = StringVault.GetString(60456);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-string value gives the prefix on its own rather than null.
            if (value is not string stringValue)
                return SelectAllPrefix;

            return $"{SelectAllPrefix}{stringValue}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
