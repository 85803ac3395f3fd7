using System;
using System.Globalization;
using System.Windows.Data;

namespace Velbebex.MVVM.WPF.Converters
{
    /// <summary>
    /// Two converters in a row: <see cref="Converter1"/> joins the bound values into one, which
    /// <see cref="Converter2"/> then turns into what the view shows.
    /// </summary>
    internal class CombiningConverter : IMultiValueConverter
    {
        public IMultiValueConverter Converter1 { get; set; }

        public IValueConverter Converter2 { get; set; }

        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            Converter2.Convert(Converter1.Convert(values, typeof(object), parameter, culture), targetType, parameter, culture);

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Fills a localized format with values: in a multi-binding the first value is the format and
    /// the others its arguments; as a single converter the value is the argument and the parameter,
    /// when there is one, the format. Without a format the value is shown as it is.
    /// </summary>
    internal sealed class LocalizedFormatConverter : IMultiValueConverter, IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0 || !(values[0] is string format) || format.Length == 0)
            {
                return values != null && values.Length > 1 ? string.Join(" ", values, 1, values.Length - 1) : string.Empty;
            }

            var arguments = new object[values.Length - 1];
            Array.Copy(values, 1, arguments, 0, arguments.Length);
            return string.Format(culture, format, arguments);
        }

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            parameter is string format && format.Length > 0 ? string.Format(culture, format, value) : value?.ToString() ?? string.Empty;

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
