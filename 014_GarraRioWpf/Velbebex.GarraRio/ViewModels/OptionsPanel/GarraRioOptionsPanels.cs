using Velbebex.GarraRio;
using Velbebex.Services.OptionsPanel;

namespace GarraRio.ViewModels
{
    /// <summary>
    /// The trigger's options, opened from the trigger toolbar. What it shows is given by the area that owns
    /// the triggers.
    /// </summary>
    public sealed partial class TriggerOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public TriggerOptionsPanelViewModel(ScopeModel model)
        {
            object options = null;
            CreateOptions(model, ref options);
            Options = options;
        }

        partial void CreateOptions(ScopeModel model, ref object options);
    }

    /// <summary>
    /// The viewports' layouts, opened from the Viewports tool. What it shows is given by the area that owns
    /// the viewports.
    /// </summary>
    public sealed partial class ViewportsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ViewportsOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The waveform navigator, opened from the buffers toolbar. What it shows is given by the area that owns
    /// the navigator.
    /// </summary>
    public sealed partial class WaveformNavigatorOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public WaveformNavigatorOptionsPanelViewModel(ScopeModel model)
        {
            object options = null;
            CreateOptions(model, ref options);
            Options = options;
        }

        partial void CreateOptions(ScopeModel model, ref object options);
    }
}
