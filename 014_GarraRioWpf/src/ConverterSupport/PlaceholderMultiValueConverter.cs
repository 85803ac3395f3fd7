namespace ConverterSupport
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal sealed partial class PlaceholderMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// The text (the first value), or the placeholder (the second) while the text is empty.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            values.Length > 1 && string.IsNullOrEmpty(values[0] as string) ? values[1] : values[0];

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
