/*
 * Code-behind for the probe scaling equation view; construction does nothing beyond building its
 * XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// Interaction logic for ProbesScalingEquationView.xaml
    /// </summary>
    internal sealed partial class ProbesScalingEquationView
    {
        public ProbesScalingEquationView()
        {
            this.InitializeComponent();
        }
    }
}
