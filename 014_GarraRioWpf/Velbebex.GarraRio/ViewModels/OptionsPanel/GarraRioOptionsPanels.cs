using Velbebex.GarraRio;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.WaveformNavigator;

namespace GarraRio.ViewModels
{
    /// <summary>
    /// The trigger's options, opened from the trigger toolbar.
    /// </summary>
    public sealed partial class TriggerOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public TriggerOptionsPanelViewModel(ScopeModel model)
        {
            Options = VelbebexIoC.Default.Resolve<TriggerOptionsViewModel>();
        }
    }

    /// <summary>
    /// The viewports' layouts, opened from the Viewports tool.
    /// </summary>
    public sealed partial class ViewportsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ViewportsOptionsPanelViewModel()
        {
            Options = ShouldDispose(new ViewportsOptionsViewModel(VelbebexIoC.Default.Resolve<MainViewportGridViewModel>()));
        }
    }

    /// <summary>
    /// The waveform navigator, opened from the buffers toolbar.
    /// </summary>
    public sealed partial class WaveformNavigatorOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public WaveformNavigatorOptionsPanelViewModel(ScopeModel model)
        {
            Options = ShouldDispose(new WaveformNavigatorOptionsViewModel(model));
        }
    }
}
