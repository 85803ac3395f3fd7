using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>
    /// Shows, for each channel that is on, whether a signal is connected to it: in the scope's newest buffer
    /// the channel reads more than 2 % of its range away from zero, or swings by more than that. It looks again
    /// each time the capture shown changes (a buffer captured, a file opened).
    /// </summary>
    public sealed partial class ConnectDetectViewModel : ViewModelBase
    {
        /// <summary>
        /// The share of a channel's range that tells a signal from an open input.
        /// </summary>
        private const double Threshold = 0.02;

        private readonly ScopeModel _model;
        private double _ratio = 1;

        public ConnectDetectViewModel(ScopeModel model)
        {
            _model = model;
            RatioChangeRequest = new RelayCommand<object>(parameter =>
            {
                if (parameter is double ratio && ratio > 0)
                {
                    Ratio = ratio;
                }
            }, parameter => parameter is double value && value > 0);
            EventHandler changed = (sender, e) => AreaSynchronizer.OnMainThread(Detect);
            model.WaveformChanged += changed;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => model.WaveformChanged -= changed));
            Detect();
        }

        public ObservableCollection<ConnectDetectChannelIndicatorViewModel> ChannelStatuses { get; } = new ObservableCollection<ConnectDetectChannelIndicatorViewModel>();

        /// <summary>
        /// The indicators' size over the viewport's height, as the view reports it.
        /// </summary>
        public double Ratio
        {
            get => _ratio;
            private set => SetProperty(ref _ratio, value);
        }

        public ICommand RatioChangeRequest { get; }

        /// <summary>
        /// Looks at the newest buffer of the capture shown; without one, every indicator goes.
        /// </summary>
        private void Detect()
        {
            ChannelStatuses.Clear();
            var buffer = _model.Waveform?.LatestBuffer;
            if (buffer == null)
            {
                return;
            }

            foreach (var samples in buffer.Channels)
            {
                var range = _model.Channels.First(channel => channel.Name == samples.Name).Range;
                var level = samples.Samples.Average();
                var swing = samples.Samples.Max() - samples.Samples.Min();
                var connected = Math.Abs(level) > Threshold * range || swing > Threshold * range;
                ChannelStatuses.Add(new ConnectDetectChannelIndicatorViewModel(samples.Name, connected, level, swing));
            }
        }
    }

    /// <summary>
    /// A channel's indicator: whether a signal is connected, its mean level and its swing.
    /// </summary>
    public sealed partial class ConnectDetectChannelIndicatorViewModel
    {
        public ConnectDetectChannelIndicatorViewModel(string channelName, bool isConnected, double level, double swing)
        {
            ChannelName = channelName;
            IsConnected = isConnected;
            Level = level;
            Swing = swing;
        }

        public string ChannelName { get; }

        public bool IsConnected { get; }

        public double Level { get; }

        public double Swing { get; }
    }
}
