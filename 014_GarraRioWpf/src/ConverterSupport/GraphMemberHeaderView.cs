using Velbebex.ViewModels.Viewports.GraphMember;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

/// <summary>
/// Header for a graph member, titled with the graph's name.
/// </summary>
internal sealed class GraphMemberHeaderView(GraphMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel);
