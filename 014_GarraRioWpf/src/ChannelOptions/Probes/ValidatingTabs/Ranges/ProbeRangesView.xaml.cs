/*
 * Code-behind for a XAML view whose only work here is loading its markup through
 * InitializeComponent in the constructor.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for ProbeRangesView.xaml
    /// </summary>
    internal sealed partial class ProbeRangesView : UserControl
    {
        public ProbeRangesView()
        {
            this.InitializeComponent();
        }
    }
}
