namespace ConverterSupport
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal sealed partial class PlaceholderMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
