/*
 * Code-behind for the custom probe parent button view; it only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
	/// <summary>
	/// Interaction logic for CustomProbeParentButtonView.xaml
	/// </summary>
    internal sealed partial class CustomProbeParentButtonView : UserControl
    {
        public CustomProbeParentButtonView()
            => InitializeComponent();
    }
}
