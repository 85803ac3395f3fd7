using System;
using System.Reactive.Concurrency;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The buffers toolbar: which buffer of the capture is shown, of how many; up and down step through
    /// them, and a click on the number opens the waveform navigator.
    /// </summary>
    public sealed partial class WaveformBufferToolbarViewModel : ViewModelBase
    {
        private readonly ScopeModel _model;
        private readonly RelayCommand _up;
        private readonly RelayCommand _down;

        public WaveformBufferToolbarViewModel(ScopeModel model, Action showPanel, IScheduler scheduler)
        {
            _model = model;
            _up = new RelayCommand(() => model.SelectedBufferIndex++, () => model.SelectedBufferIndex < model.BufferCount - 1);
            _down = new RelayCommand(() => model.SelectedBufferIndex--, () => model.SelectedBufferIndex > 0);
            ShowPanel = new RelayCommand(showPanel);
            EventHandler changed = (sender, e) => scheduler.Schedule(Update);
            model.WaveformChanged += changed;
            model.SelectedBufferChanged += changed;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
            {
                model.WaveformChanged -= changed;
                model.SelectedBufferChanged -= changed;
            }));
        }

        /// <summary>The buffer shown, 1 the oldest; 0 without a capture.</summary>
        public int BufferNumber => _model.SelectedBufferIndex + 1;

        public int BufferCount => _model.BufferCount;

        /// <summary>Shows the next (newer) buffer.</summary>
        public ICommand Up => _up;

        /// <summary>Shows the previous (older) buffer.</summary>
        public ICommand Down => _down;

        public ICommand ShowPanel { get; }

        private void Update()
        {
            RaisePropertyChanged(nameof(BufferNumber));
            RaisePropertyChanged(nameof(BufferCount));
            _up.NotifyCanExecuteChanged();
            _down.NotifyCanExecuteChanged();
        }
    }
}
