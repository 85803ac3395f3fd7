/*
 * Sealed partial WPF user control; its constructor runs InitializeComponent, loading the declared
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel
{
    internal sealed partial class AwgFromChannelOptionsPanelView : UserControl
    {
        public AwgFromChannelOptionsPanelView() => this.InitializeComponent();
    }
}
