using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The run/stop button. With a device, run captures buffer after buffer until stop; without one, play
    /// shows the buffers of the capture held one after another, from the one shown to the newest.
    /// </summary>
    public sealed partial class CapturePlaybackToolbarViewModel : ViewModelBase
    {
        /// <summary>How long playback shows each buffer.</summary>
        public static readonly TimeSpan PlaybackInterval = TimeSpan.FromMilliseconds(500);

        private readonly DeviceController _controller;
        private readonly IScheduler _scheduler;
        private readonly RelayCommand _toggle;
        private IDisposable _playback;

        public CapturePlaybackToolbarViewModel(DeviceController controller, IScheduler scheduler)
        {
            _controller = controller;
            _scheduler = scheduler;
            _toggle = new RelayCommand(Toggle, () => _controller.Device != null || _controller.ScopeModel.BufferCount > 1);
            EventHandler changed = (sender, e) => scheduler.Schedule(Update);
            controller.RunningChanged += changed;
            controller.ScopeModel.WaveformChanged += changed;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
            {
                controller.RunningChanged -= changed;
                controller.ScopeModel.WaveformChanged -= changed;
                StopPlayback();
            }));
        }

        /// <summary>True while the scope runs or plays its buffers back: the button shows stop.</summary>
        public bool IsRunning => _controller.IsRunning || IsPlaying;

        /// <summary>True while the buffers of the capture held are played back.</summary>
        public bool IsPlaying => _playback != null;

        /// <summary>Runs or plays back, or stops.</summary>
        public ICommand ToggleCommand => _toggle;

        private void Toggle()
        {
            if (_controller.IsRunning)
                _controller.Stop();
            else if (IsPlaying)
                StopPlayback();
            else if (_controller.Device != null)
                _controller.Run();
            else
                StartPlayback();
            Update();
        }

        private void StartPlayback()
        {
            var model = _controller.ScopeModel;
            if (model.SelectedBufferIndex >= model.BufferCount - 1)
                model.SelectedBufferIndex = 0;
            _playback = Observable.Interval(PlaybackInterval, _scheduler).Subscribe(_ =>
            {
                if (model.SelectedBufferIndex < model.BufferCount - 1)
                    model.SelectedBufferIndex++;
                if (model.SelectedBufferIndex >= model.BufferCount - 1)
                {
                    StopPlayback();
                    Update();
                }
            });
        }

        private void StopPlayback()
        {
            _playback?.Dispose();
            _playback = null;
        }

        private void Update()
        {
            RaisePropertyChanged(nameof(IsRunning));
            RaisePropertyChanged(nameof(IsPlaying));
            _toggle.NotifyCanExecuteChanged();
        }
    }
}
