using Velbebex.GarraRio;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.Spectrum;

namespace Velbebex.ViewModels.OptionsPanel
{
    // The options that area 26 gives the panels: its view models, each made once over the model's device
    // controller (MeasurementsRegistrations).

    public sealed partial class MeasurementsOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) => options = VelbebexIoC.Default.Resolve<MeasurementsViewModel>();
    }

    public sealed partial class MaskOptionsPanelViewModel
    {
        partial void CreateOptions(string channelName, ref object options) => options = VelbebexIoC.Default.Resolve<MasksViewModel>();
    }

    public sealed partial class MathLibraryOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) => options = VelbebexIoC.Default.Resolve<MathsChannelsViewModel>();
    }

    public sealed partial class ReferenceWaveformOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) => options = VelbebexIoC.Default.Resolve<ReferenceWaveformAddSectionViewModel>();
    }

    public sealed partial class DeepMeasureOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) => options = VelbebexIoC.Default.Resolve<DeepMeasureViewModel>();
    }

    public sealed partial class ActionOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) => options = VelbebexIoC.Default.Resolve<ActionsViewModel>();
    }

    public sealed partial class TimebaseOptionsPanelViewModel
    {
        partial void CreateSpectrumOptions(ScopeModel model, ref object options) => options = VelbebexIoC.Default.Resolve<SpectrumViewModel>();
    }
}
