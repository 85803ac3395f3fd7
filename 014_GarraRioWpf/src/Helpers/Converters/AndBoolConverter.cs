using System;
using System.Globalization;
using System.Linq;

namespace GarraRio.Wpf.Helpers.Converters
{
    using System.Windows.Data;

    /// <summary>
    /// Returns bool equal to 'AND' operation of all values in values array.
    /// </summary>
    internal sealed class AndBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// Any entry that is not a bool, including null, counts as true. So an empty array, or one
        /// with no bools, yields true.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values.All(a => a as bool? ?? true);

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
