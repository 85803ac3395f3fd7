/*
 * Code-behind for a WPF user control whose constructor only loads its layout from the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel
{
    internal sealed partial class AwgSelectChannelView : global::System.Windows.Controls.UserControl
    {
        public AwgSelectChannelView()
        {
            this.InitializeComponent();
        }
    }
}
