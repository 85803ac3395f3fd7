using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.Spectrum;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// Area 26's panels in the main window (MeasurementsRegistrations registers them), each made when first shown.
    /// </summary>
    public sealed partial class MainWindowViewModel
    {
        public MeasurementsViewModel Measurements => VelbebexIoC.Default.Resolve<MeasurementsViewModel>();

        public MasksViewModel Masks => VelbebexIoC.Default.Resolve<MasksViewModel>();

        public MathsChannelsViewModel MathsChannels => VelbebexIoC.Default.Resolve<MathsChannelsViewModel>();

        public ReferenceWaveformAddSectionViewModel ReferenceWaveforms => VelbebexIoC.Default.Resolve<ReferenceWaveformAddSectionViewModel>();

        public DeepMeasureViewModel DeepMeasure => VelbebexIoC.Default.Resolve<DeepMeasureViewModel>();

        public NotesViewModel Notes => VelbebexIoC.Default.Resolve<NotesViewModel>();

        public SpectrumViewModel Spectrum => VelbebexIoC.Default.Resolve<SpectrumViewModel>();

        public ActionsViewModel Actions => VelbebexIoC.Default.Resolve<ActionsViewModel>();
    }
}
