using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace Velbebex.ViewModels.Viewports.GraphMember
{
    /// <summary>
    /// The header of a graph's view: titled with the graph's name, with the choice of the channels it shows.
    /// </summary>
    public sealed partial class GraphMemberHeaderViewModel : MemberHeaderViewModel
    {
        public GraphMemberHeaderViewModel(GraphViewModel graph)
            : base(ViewportMemberType.Graph, graph.Name, graph)
        {
            Graph = ShouldDispose(graph);
            ViewChannels = ShouldDispose(new ViewChannelViewModel(graph));
            graph.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(GraphViewModel.Name))
                    Name = graph.Name;
            };
        }

        public GraphViewModel Graph { get; }

        /// <summary>The channels the graph shows, to turn on and off.</summary>
        public ViewChannelViewModel ViewChannels { get; }
    }
}
