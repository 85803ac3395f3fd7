using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using GarraRio.Wpf.Viewports.Headers;
namespace ConverterSupport;

/// <summary>
/// Header for the channel-labels member, titled "ChannelLabels".
/// </summary>
internal sealed class ChannelLabelsMemberHeaderView(ChannelLabelsMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "ChannelLabels", true);
