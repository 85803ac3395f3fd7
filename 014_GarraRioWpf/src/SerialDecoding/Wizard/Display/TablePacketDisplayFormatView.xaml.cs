/*
 * Code-behind for a view built on PacketDisplayFormatControl rather than UserControl, so it
 * inherits that base class's members.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Display
{
    using System.Windows.Controls;
    using GarraRio.Wpf.Controls;

    /// <summary>
    /// Interaction logic for TablePacketDisplayFormatView.xaml
    /// </summary>
    internal partial class TablePacketDisplayFormatView : PacketDisplayFormatControl
    {
        public TablePacketDisplayFormatView()
        {
            this.InitializeComponent();
        }
    }
}
