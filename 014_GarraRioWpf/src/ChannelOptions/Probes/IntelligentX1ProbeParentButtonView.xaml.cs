/*
 * Code-behind for the IntelligentX1 probe parent button view, which does nothing more than load
 * its XAML-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
	/// <summary>
	/// Interaction logic for IntelligentX1ProbeParentButtonView.xaml
	/// </summary>
    internal sealed partial class IntelligentX1ProbeParentButtonView : UserControl
    {
        public IntelligentX1ProbeParentButtonView()
            => InitializeComponent();
    }
}
