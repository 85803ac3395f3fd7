using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace ConverterSupport;
#region Converters

internal sealed partial class OneWayMultiConverter : IMultiValueConverter {
}
#endregion
