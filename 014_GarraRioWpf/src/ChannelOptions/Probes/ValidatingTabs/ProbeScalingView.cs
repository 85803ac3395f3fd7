/*
 * Code-behind for the probe scaling tab view; the constructor only builds the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Interaction logic for ProbeScalingView.xaml
    /// </summary>
    internal sealed partial class ProbeScalingView
    {
        public ProbeScalingView()
        {
            this.InitializeComponent();
        }
    }
}
