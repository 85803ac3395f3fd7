using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed partial class InverseBoolConverter : IValueConverter
    {
    }
}
