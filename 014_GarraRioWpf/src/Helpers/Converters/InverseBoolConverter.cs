using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed partial class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// A bool becomes its opposite; any other value passes unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }
}
