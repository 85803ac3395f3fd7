/*
 * Code-behind for a WPF user control; construction only loads the XAML layout, and no behaviour is
 * added here.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel
{
    internal sealed partial class AwgSelectChannelItemView : global::System.Windows.Controls.UserControl
    {
        public AwgSelectChannelItemView()
        {
            this.InitializeComponent();
        }
    }
}
