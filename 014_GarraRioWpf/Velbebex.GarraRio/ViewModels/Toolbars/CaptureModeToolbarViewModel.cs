using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The capture mode toolbar: the scope, its persistence display or the spectrum; the choice is the
    /// model's capture mode.
    /// </summary>
    public sealed partial class CaptureModeToolbarViewModel : ViewModelBase
    {
        private readonly ScopeModel _model;

        public CaptureModeToolbarViewModel(ScopeModel model, IScheduler scheduler)
        {
            _model = model;
            Select = new RelayCommand<CaptureMode>(mode => Mode = mode);
            EventHandler changed = (sender, e) => scheduler.Schedule(() => RaisePropertyChanged(nameof(Mode)));
            model.CaptureModeChanged += changed;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => model.CaptureModeChanged -= changed));
        }

        public IReadOnlyList<CaptureMode> Modes { get; } = Enum.GetValues(typeof(CaptureMode)).Cast<CaptureMode>().ToList();

        public CaptureMode Mode
        {
            get => _model.CaptureMode;
            set => _model.CaptureMode = value;
        }

        /// <summary>Chooses the capture mode given as the parameter.</summary>
        public ICommand Select { get; }
    }
}
