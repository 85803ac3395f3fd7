/*
 * Value converter that puts the bound value into a format string fetched from StringVault by a
 * numeric key.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport
{
    internal sealed class FormatStringConverter : IValueConverter
    {
        /// <summary>
        /// The parameter and culture are ignored, so string.Format formats with the current
        /// culture.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            string.Format(StringVault.GetString(54682), value);

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture) => throw new NotImplementedException();
    }
}
