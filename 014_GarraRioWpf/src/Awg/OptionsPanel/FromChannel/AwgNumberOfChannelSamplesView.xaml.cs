/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout and holds no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel
{
    internal sealed partial class AwgNumberOfChannelSamplesView : global::System.Windows.Controls.UserControl
    {

        public AwgNumberOfChannelSamplesView()
        {
            this.InitializeComponent();
        }
    }
}
