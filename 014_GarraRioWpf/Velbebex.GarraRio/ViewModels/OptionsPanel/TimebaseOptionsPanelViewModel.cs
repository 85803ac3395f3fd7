using System;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Spectrum;
using Velbebex.ViewModels.Timebase;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The timebase's options, opened from the timebase toolbar: the collection tab always, the persistence
    /// tabs in the persistence mode and the spectrum tabs in the spectrum mode.
    /// </summary>
    public sealed partial class TimebaseOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private readonly ScopeModel _model;

        public TimebaseOptionsPanelViewModel(ScopeModel model)
        {
            _model = model;
            model.CaptureModeChanged += OnCaptureModeChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => model.CaptureModeChanged -= OnCaptureModeChanged));
            // The collection (timebase and samples) options.
            Options = VelbebexIoC.Default.Resolve<TimebaseOptionsViewModel>();
            SpectrumOptions = VelbebexIoC.Default.Resolve<SpectrumViewModel>();
        }

        public bool ShowPersistenceTabs => _model.CaptureMode == CaptureMode.Persistence;

        public bool ShowSpectrumTabs => _model.CaptureMode == CaptureMode.Spectrum;

        /// <summary>The spectrum axis options.</summary>
        public object SpectrumOptions { get; }

        private void OnCaptureModeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(ShowPersistenceTabs));
            RaisePropertyChanged(nameof(ShowSpectrumTabs));
        }
    }
}
