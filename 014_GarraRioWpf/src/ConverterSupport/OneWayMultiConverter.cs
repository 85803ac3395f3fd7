using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace ConverterSupport;
#region Converters

internal sealed partial class OneWayMultiConverter : IMultiValueConverter {
    /// <summary>
    /// The bound values as one array (e.g. a command parameter made of several values).
    /// </summary>
    public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => values.Clone();

    /// <summary>
    /// Only one-way bindings are supported.
    /// </summary>
    public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
}
#endregion
