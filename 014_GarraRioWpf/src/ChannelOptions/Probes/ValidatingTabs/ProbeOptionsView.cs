/*
 * Code-behind for the probe options tab view; the constructor only builds the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Interaction logic for ProbeOptionsView.xaml
    /// </summary>
    internal sealed partial class ProbeOptionsView
    {
        public ProbeOptionsView()
        {
            this.InitializeComponent();
        }
    }
}
