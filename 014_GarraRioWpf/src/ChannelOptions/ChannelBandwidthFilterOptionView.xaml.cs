/*
 * Code-behind for a bandwidth filter option view that only loads its XAML; its layout and bindings
 * are defined in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelBandwidthFilterOptionView.xaml
    /// </summary>
    internal sealed partial class ChannelBandwidthFilterOptionView : UserControl
    {
        public ChannelBandwidthFilterOptionView()
        {
            InitializeComponent();
        }
    }
}
