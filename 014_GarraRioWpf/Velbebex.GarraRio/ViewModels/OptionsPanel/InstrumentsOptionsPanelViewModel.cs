using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The instruments the scope can be: the oscilloscope, its persistence display and the spectrum
    /// analyser; choosing one sets the scope's capture mode.
    /// </summary>
    public sealed partial class InstrumentsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public InstrumentsOptionsPanelViewModel(ScopeModel model)
        {
            Instruments = Enum.GetValues(typeof(CaptureMode)).Cast<CaptureMode>()
                .Select(mode => ShouldDispose(new InstrumentsSelectionItemViewModel(model, mode)))
                .ToList();
        }

        public IReadOnlyList<InstrumentsSelectionItemViewModel> Instruments { get; }
    }

    /// <summary>
    /// One instrument of the instruments panel.
    /// </summary>
    public sealed partial class InstrumentsSelectionItemViewModel : ViewModelBase
    {
        private readonly ScopeModel _model;

        public InstrumentsSelectionItemViewModel(ScopeModel model, CaptureMode instrument)
        {
            _model = model;
            Instrument = instrument;
            Select = new RelayCommand(() => _model.CaptureMode = Instrument);
            model.CaptureModeChanged += OnCaptureModeChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => model.CaptureModeChanged -= OnCaptureModeChanged));
        }

        public CaptureMode Instrument { get; }

        /// <summary>True while the scope is this instrument.</summary>
        public bool IsSelected => _model.CaptureMode == Instrument;

        public ICommand Select { get; }

        private void OnCaptureModeChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(IsSelected));
    }
}
