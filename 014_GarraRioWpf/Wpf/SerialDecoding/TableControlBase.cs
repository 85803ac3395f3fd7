using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding
{
    /// <summary>
    /// The base of the controls in a decode table's control bar (its fields list, its filter).
    /// </summary>
    internal class TableControlBase : UserControl
    {
    }
}
