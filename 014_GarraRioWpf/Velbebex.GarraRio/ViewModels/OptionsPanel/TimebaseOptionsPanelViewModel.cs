using System;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.Services.OptionsPanel;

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
            object options = null;
            CreateOptions(model, ref options);
            Options = options;
            object spectrumOptions = null;
            CreateSpectrumOptions(model, ref spectrumOptions);
            SpectrumOptions = spectrumOptions;
        }

        public bool ShowPersistenceTabs => _model.CaptureMode == CaptureMode.Persistence;

        public bool ShowSpectrumTabs => _model.CaptureMode == CaptureMode.Spectrum;

        /// <summary>The spectrum axis options, given by the area that owns the spectrum.</summary>
        public object SpectrumOptions { get; }

        private void OnCaptureModeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(ShowPersistenceTabs));
            RaisePropertyChanged(nameof(ShowSpectrumTabs));
        }

        /// <summary>The collection (timebase and samples) options, given by the area that owns them.</summary>
        partial void CreateOptions(ScopeModel model, ref object options);

        partial void CreateSpectrumOptions(ScopeModel model, ref object options);
    }
}
