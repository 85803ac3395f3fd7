using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Declares IValueConverter with no members shown here.
    /// </summary>
    internal sealed class NegationConverter : IValueConverter
    {
    }
}
