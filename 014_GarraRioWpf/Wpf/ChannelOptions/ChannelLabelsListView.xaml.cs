using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// The list of channel labels that ChannelLabelsViewportMemberView holds as its ChannelControl: the
    /// channels' buttons in a list (<c>listView</c>), whose resizing the viewport member follows.
    /// </summary>
    internal sealed partial class ChannelLabelsListView : UserControl
    {
        public ChannelLabelsListView()
        {
            InitializeComponent();
        }
    }
}
