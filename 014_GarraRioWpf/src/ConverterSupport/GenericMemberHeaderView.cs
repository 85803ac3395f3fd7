using Velbebex.ViewModels.Viewports;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

/// <summary>
/// Header for a member with no header of its own, titled with the member's name.
/// </summary>
internal sealed class GenericMemberHeaderView(MemberHeaderViewModel viewModel) : MemberHeaderView(viewModel);
