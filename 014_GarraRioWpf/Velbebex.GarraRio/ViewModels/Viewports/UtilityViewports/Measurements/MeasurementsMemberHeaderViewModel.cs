using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Measurements
{
    /// <summary>
    /// The header of the measurements' view: the grid of their lozenges.
    /// </summary>
    public sealed partial class MeasurementsMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public MeasurementsMemberHeaderViewModel(MeasurementMainGridViewModel grid)
            : base(ViewportMemberType.Measurements, "Measurements", grid)
        {
            Grid = grid;
        }

        public MeasurementMainGridViewModel Grid { get; }
    }
}
