/*
 * Code-behind for a XAML view whose only work here is loading its markup through
 * InitializeComponent in the constructor.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    ///     Interaction logic for SoftwareFilterSelectionItemView.xaml
    /// </summary>
    internal sealed partial class SoftwareFilterSelectionItemView
    {
        public SoftwareFilterSelectionItemView()
        {
            this.InitializeComponent();
        }
    }
}
