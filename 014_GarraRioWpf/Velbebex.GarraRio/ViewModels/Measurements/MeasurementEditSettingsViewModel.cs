using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The settings of a measurement, as its lozenge's popup edits them: the channel, the hysteresis and the
    /// failure limits. Each change applies at once.
    /// </summary>
    public sealed partial class MeasurementEditSettingsViewModel : ViewModelBase
    {
        private readonly BehaviorSubject<string> _channel;

        internal MeasurementEditSettingsViewModel(MeasurementLozengeViewModel lozenge, IReadOnlyList<string> channels)
        {
            Lozenge = lozenge;
            _channel = new BehaviorSubject<string>(lozenge.Channel);
            ChannelChoices = new ObservableCollection<SynchronizedChoiceItemViewModel<string>>(channels.Select(name => ShouldDispose(new SynchronizedChoiceItemViewModel<string>(name, name, _channel, value => Channel = value))));
            ShouldDispose(lozenge.AttachMethodUp(() => lozenge.Channel, channel =>
            {
                _channel.OnNext(channel);
                RaisePropertyChanged(nameof(Channel));
            }));
            ShouldDispose(lozenge.AttachMethodUp(() => lozenge.Hysteresis, hysteresis => RaisePropertyChanged(nameof(Hysteresis))));
        }

        public MeasurementLozengeViewModel Lozenge { get; }

        /// <summary>The channel buttons (the view's ChannelMultiStateControl, whose ItemsSource takes a collection that tells its changes), the measured channel selected.</summary>
        public ObservableCollection<SynchronizedChoiceItemViewModel<string>> ChannelChoices { get; }

        public string Channel
        {
            get => Lozenge.Channel;
            set => Lozenge.Channel = value;
        }

        /// <summary>In percent of the waveform's span.</summary>
        public double Hysteresis
        {
            get => Lozenge.Hysteresis;
            set => Lozenge.Hysteresis = value;
        }

        public FailureLimitsViewModel FailureLimits => Lozenge.FailureLimits;
    }
}
