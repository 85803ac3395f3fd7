using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    /// <summary>
    /// The header of the channel-labels view, over its body (the channel labels at a viewport's side).
    /// </summary>
    public sealed partial class ChannelLabelsMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public ChannelLabelsMemberHeaderViewModel(ChannelLabelsViewportMemberViewModel body)
            : base(ViewportMemberType.ChannelLabels, "ChannelLabels", body)
        {
        }
    }
}
