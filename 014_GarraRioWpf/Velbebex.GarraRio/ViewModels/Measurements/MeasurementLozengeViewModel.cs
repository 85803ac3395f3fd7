using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.Helpers.Measurements;
using Velbebex.Measurements;
using Velbebex.Measurements.ExtensionMethods;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// A measurement on a channel, shown as a lozenge of the measurements' grid: its value in the latest buffer,
    /// its statistics over the buffers of the capture (since they were last reset), and how the value stands
    /// against its failure limits.
    /// </summary>
    public sealed partial class MeasurementLozengeViewModel : ViewModelBase
    {
        /// <summary>What a value that cannot be made shows.</summary>
        public const string NoValueText = "---";

        private readonly MeasurementsViewModel _owner;
        private string _channel;
        private double _hysteresis = MeasurementCalculator.DefaultHysteresis;
        private MeasurementStatistics _statistics = MeasurementStatistics.None;
        private string _unit = string.Empty;
        private MeasurementLozengeStyle _style;
        private MeasurementEditSettingsViewModel _editSettings;
        private WaveformBuffer _statisticsStart;

        internal MeasurementLozengeViewModel(MeasurementsViewModel owner, MeasurementType type, string channel)
        {
            _owner = owner;
            Type = type;
            _channel = channel;
            FailureLimits.Upper.PropertyChanged += (sender, e) => UpdateStyle();
            FailureLimits.Lower.PropertyChanged += (sender, e) => UpdateStyle();
            RemoveCommand = new RelayCommand(() => _owner.Remove(this));
        }

        public MeasurementType Type { get; }

        /// <summary>The key of the measurement's name among the program's strings.</summary>
        public string NameResourceId => Type.ToNameResourceId();

        /// <summary>The measurement's name, as its lozenge shows it.</summary>
        public string Name => Velbebex.MVVM.Resources.Localizer.Text(NameResourceId);

        /// <summary>The channel measured; changing it measures again.</summary>
        public string Channel
        {
            get => _channel;
            set
            {
                if (SetProperty(ref _channel, value))
                    _owner.Refresh();
            }
        }

        /// <summary>The band around the middle level an edge crosses, in percent of the span; changing it measures again.</summary>
        public double Hysteresis
        {
            get => _hysteresis;
            set
            {
                if (SetProperty(ref _hysteresis, value))
                    _owner.Refresh();
            }
        }

        public FailureLimitsViewModel FailureLimits { get; } = new FailureLimitsViewModel();

        public MeasurementStatistics Statistics
        {
            get => _statistics;
            private set
            {
                _statistics = value;
                RaisePropertyChanged(string.Empty);
            }
        }

        /// <summary>The unit of the value: the channel's, or that of a time, frequency or percentage.</summary>
        public string Unit => _unit;

        public string ValueText => Format(Statistics.Value);

        public string AverageText => Format(Statistics.Average);

        public string MinimumText => Format(Statistics.Minimum);

        public string MaximumText => Format(Statistics.Maximum);

        public string StandardDeviationText => Format(Statistics.StandardDeviation);

        /// <summary>How the latest value stands against the failure limits.</summary>
        public MeasurementLozengeStyle Style
        {
            get => _style;
            private set
            {
                if (!SetProperty(ref _style, value))
                    return;
                RaisePropertyChanged(nameof(IsFailed));
                RaisePropertyChanged(nameof(StyleTitle));
            }
        }

        public bool IsFailed => Style != MeasurementLozengeStyle.Normal;

        /// <summary>How the latest value stands against the failure limits, as the lozenge shows it.</summary>
        public string StyleTitle => Velbebex.MVVM.Resources.Localizer.Text(MeasurementsLocalisations.LozengeStyleToTitleIdConverter(Style));

        /// <summary>Whether the lozenge opens its settings once shown: true for a measurement just added.</summary>
        public bool ShouldAutoPop { get; set; }

        /// <summary>The settings the lozenge's popup edits.</summary>
        public MeasurementEditSettingsViewModel EditSettings => _editSettings ?? (_editSettings = new MeasurementEditSettingsViewModel(this, _owner.Channels));

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Measures each buffer of <paramref name="waveform"/> that holds the channel.
        /// </summary>
        internal void Update(WaveformItem waveform)
        {
            var values = new List<double>();
            foreach (var buffer in waveform?.Buffers ?? Enumerable.Empty<WaveformBuffer>())
            {
                if (buffer == _statisticsStart)
                    values.Clear();
                var samples = buffer.Channels.FirstOrDefault(channel => channel.Name == Channel);
                if (samples == null)
                    continue;
                _unit = MeasurementCalculator.UnitOf(Type, samples.Unit);
                values.Add(MeasurementCalculator.Calculate(Type, samples.Samples, buffer.SampleInterval, Hysteresis));
            }

            Statistics = MeasurementStatistics.Of(values);
            UpdateStyle();
        }

        /// <summary>
        /// Starts the statistics again from the latest buffer of <paramref name="waveform"/>: the buffers before it
        /// are no longer counted.
        /// </summary>
        internal void ResetStatistics(WaveformItem waveform)
        {
            _statisticsStart = waveform?.LatestBuffer;
            Update(waveform);
        }

        private void UpdateStyle()
        {
            var value = Statistics.Value;
            Style = FailureLimits.Upper.Fails(value) ? MeasurementLozengeStyle.AboveUpperLimit
                : FailureLimits.Lower.Fails(value) ? MeasurementLozengeStyle.BelowLowerLimit
                : MeasurementLozengeStyle.Normal;
        }

        private string Format(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return NoValueText;
            return new Common.Types.Engineering.EngineeringNumber((float)value, new EngineeringUnit(Unit, Unit, Unit != "%")).ToString(4, true, false);
        }
    }
}
