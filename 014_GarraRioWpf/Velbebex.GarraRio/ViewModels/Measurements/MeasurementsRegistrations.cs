using NorleFen.Performance;
using Velbebex.GarraRio;
using Velbebex.MVVM.IoC;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Maths;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.Spectrum;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The registrations of the panels of the measurements, masks, maths channels, reference waveforms, deep
    /// measure, notes, spectrum and actions, each made on first resolve over the device controller (the
    /// measurements' grid and the mask editor show as a measurement or a mask is added), and the maths classes the
    /// spectrum computes with.
    /// </summary>
    public static class MeasurementsRegistrations
    {
        /// <summary>Runs as the view models register the model's types (the device controller is made).</summary>
        public static void Register()
        {
            RegisterMaths();
            var container = VelbebexIoC.Default;
            DeviceController Controller() => GarraRio.Bootstrap.Result.DeviceController;
            container.Register<MeasurementsViewModel>().Factory(type => UtilityViewportOpens.ShowOnAdd(new MeasurementsViewModel(Controller())));
            container.Register<MasksViewModel>().Factory(type => UtilityViewportOpens.ShowOnAdd(new MasksViewModel(Controller())));
            container.Register<MathsChannelsViewModel>();
            container.Register<ReferenceWaveformAddSectionViewModel>().Factory(type => new ReferenceWaveformAddSectionViewModel(Controller()));
            container.Register<DeepMeasureViewModel>().Factory(type => new DeepMeasureViewModel(Controller(), container.Resolve<MainViewportGridViewModel>()));
            container.Register<NotesViewModel>().Factory(type => new NotesViewModel(Controller()));
            container.Register<SpectrumViewModel>().Factory(type => new SpectrumViewModel(Controller()));
            // The export action writes the serial-decoding wizard's tables, resolved when it runs.
            container.Register<ActionsViewModel>().Factory(type => new ActionsViewModel(Controller(),
                container.Resolve<MeasurementsViewModel>(), container.Resolve<MasksViewModel>())
            {
                DecoderNames = () => container.Resolve<SerialDecodingWizardViewModel>().DecoderNames,
                DecoderExporter = (decoders, path) => container.Resolve<SerialDecodingWizardViewModel>().Export(decoders, path)
            });
        }

        /// <summary>
        /// The maths classes behind the NorleFen.Performance interfaces that the spectrum uses (the window and 021's
        /// FFT), as 019's Bootstrap registers them, unless the program has registered them already.
        /// </summary>
        public static void RegisterMaths()
        {
            if (!SimpleIoC.Current.CanResolve<IWindows>())
                SimpleIoC.RegisterSingleton<IWindows, WindowsIPP>();
            if (!SimpleIoC.Current.CanResolve<IMaths>())
                SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
            if (!SimpleIoC.Current.CanResolve<IFFT64State>())
                SimpleIoC.RegisterMultiInstance<IFFT64State, FFT64State>();
        }
    }
}
