/*
 * Turns a bool into one of two strings fetched from StringVault by numeric key; converting back is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class BoolToStringConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Null and non-bool input both get the same string as false.
            if (value is not bool flag || !flag)
                return StringVault.GetString(50715);
            return StringVault.GetString(50775);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
