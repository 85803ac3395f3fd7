using Velbebex.GarraRio;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.OptionsPanel
{
    // The options that area 24b gives the panels, over the program's one scope display (ViewportsRegistrations).

    public sealed partial class RulersOptionsPanelViewModel
    {
        // The rulers of the graph the rulers' tool acts on; none while there is no graph.
        partial void CreateOptions(ref object options) =>
            options = VelbebexIoC.Default.Resolve<MainViewportGridViewModel>().SelectedGraph?.Rulers;
    }
}

namespace GarraRio.ViewModels
{
    public sealed partial class ViewportsOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) =>
            options = ShouldDispose(new ViewportsOptionsViewModel(VelbebexIoC.Default.Resolve<MainViewportGridViewModel>()));
    }

    public sealed partial class WaveformNavigatorOptionsPanelViewModel
    {
        partial void CreateOptions(ScopeModel model, ref object options) =>
            options = ShouldDispose(new WaveformNavigatorOptionsViewModel(model));
    }
}
