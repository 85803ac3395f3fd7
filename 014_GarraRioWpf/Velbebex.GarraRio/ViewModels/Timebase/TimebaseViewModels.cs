using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleFen.Timebase;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The timebase's choices of time a division, in the 1-2-5 series from 10 ns to 5000 s, and the one chosen.
    /// Choosing one sets the scope model's timebase and its samples.
    /// </summary>
    public sealed partial class TimebaseCollectionConfigViewModel : ViewModelBase
    {
        private readonly TimebaseOptionsViewModel _options;
        private readonly Dictionary<EngineeringNumber, double> _values = new Dictionary<EngineeringNumber, double>();

        internal TimebaseCollectionConfigViewModel(TimebaseOptionsViewModel options)
        {
            _options = options;
            foreach (var value in TimebaseSettings.TimePerDivisionChoices)
                _values.Add(new EngineeringNumber((float)value, Velbebex.Common.EngineeringUnit.Seconds), value);
            Choices = _values.Keys.ToList();
        }

        public List<EngineeringNumber> Choices { get; }

        /// <summary>False while a capture runs: the choices cannot change then.</summary>
        public bool IsAvailable => _options.Model.State != DeviceInstanceState.Running;

        /// <summary>
        /// The time a division chosen: the choice nearest the model's.
        /// </summary>
        /// <exception cref="ArgumentException">A value that is none of the choices.</exception>
        public EngineeringNumber Current
        {
            get => Choices.OrderBy(choice => Math.Abs(Math.Log(_values[choice] / _options.Model.Timebase.TimePerDivision))).First();
            set
            {
                var choice = Choices.FirstOrDefault(c => c == value || (value != null && Math.Abs(c.Value - value.Value) <= 1e-6 * Math.Abs(c.Value)));
                if (choice == null)
                    throw new ArgumentException("The time a division is one of the timebase's choices.", nameof(value));
                if (_values[choice] == _options.Model.Timebase.TimePerDivision)
                    return;
                _options.Model.Timebase.TimePerDivision = _values[choice];
                RaisePropertyChanged();
                _options.Update();
            }
        }
    }

    /// <summary>
    /// The timebase panel: the time a division (<see cref="Collection"/>), how the samples are set (a most
    /// number of samples, or a fixed rate) with the rate and count they give within the device's limits, and
    /// streaming: from which time a division captures stream, and what a stream does with the buffer before.
    /// </summary>
    public sealed partial class TimebaseOptionsViewModel : SettingsViewModelBase
    {
        private static readonly Velbebex.Common.EngineeringUnit Samples = new Velbebex.Common.EngineeringUnit("", "Samples", false);
        private static readonly Velbebex.Common.EngineeringUnit SamplesPerSecond = new Velbebex.Common.EngineeringUnit("S/s", "Samples per second", true);

        private readonly DeviceController _controller;

        public TimebaseOptionsViewModel(DeviceController controller)
        {
            _controller = controller;
            Collection = ShouldDispose(new TimebaseCollectionConfigViewModel(this));
            Update();
        }

        internal ScopeModel Model => _controller.ScopeModel;

        private TimebaseSettings Timebase => Model.Timebase;

        public TimebaseCollectionConfigViewModel Collection { get; }

        /// <summary>The ways the samples are set, by name, as the sample mode's buttons take them.</summary>
        public ReadOnlyObservableCollection<string> SampleModes { get; } =
            new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(Enum.GetNames(typeof(SampleMode))));

        public SampleMode SampleMode
        {
            get => Timebase.SampleMode;
            set => SetSetting(value, v => Timebase.SampleMode = v, Timebase.SampleMode);
        }

        /// <summary>The most samples a capture takes.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Fewer than one.</exception>
        public int MaximumSamples
        {
            get => Timebase.MaximumSamples;
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "A capture takes one or more samples.");
                SetSetting(value, v => Timebase.MaximumSamples = v, Timebase.MaximumSamples);
            }
        }

        /// <summary>The fixed rate, samples a second.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Not above 0.</exception>
        public double FixedSampleRate
        {
            get => Timebase.FixedSampleRate;
            set
            {
                if (!(value > 0) || double.IsInfinity(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "A sample rate is above 0.");
                SetSetting(value, v => Timebase.FixedSampleRate = v, Timebase.FixedSampleRate);
            }
        }

        /// <summary>The most samples as the calculator box takes them.</summary>
        public EngineeringNumber MaximumSamplesNumber
        {
            get => new EngineeringNumber(MaximumSamples, Samples);
            set
            {
                MaximumSamples = (int)Math.Max(1, Math.Min(int.MaxValue, Math.Round(value.Value)));
                RaisePropertyChanged();
            }
        }

        /// <summary>From one sample to what the device's memory holds.</summary>
        public IRange<EngineeringNumber> MaximumSamplesRange => new Range<EngineeringNumber>(new EngineeringNumber(1, Samples),
            new EngineeringNumber(_controller.Device?.TimeBase.CountLimits.High ?? int.MaxValue, Samples));

        /// <summary>The fixed rate as the calculator box takes it.</summary>
        public EngineeringNumber FixedSampleRateNumber
        {
            get => new EngineeringNumber((float)FixedSampleRate, SamplesPerSecond);
            set
            {
                FixedSampleRate = Math.Max(1, Math.Min(float.MaxValue, value.Value));
                RaisePropertyChanged();
            }
        }

        /// <summary>From 1 S/s to the device's fastest rate.</summary>
        public IRange<EngineeringNumber> FixedSampleRateRange => new Range<EngineeringNumber>(new EngineeringNumber(1, SamplesPerSecond),
            new EngineeringNumber((float)(_controller.Device?.TimeBase.RateLimits.High ?? float.MaxValue), SamplesPerSecond));

        /// <summary>The rate the capture samples at (current settings).</summary>
        public double SampleRate => Timebase.SampleRate;

        /// <summary>The samples a capture takes (current settings).</summary>
        public int SampleCount => Timebase.SampleCount;

        /// <summary>True when captures of the chosen time a division stream.</summary>
        public bool IsStreaming => Timebase.IsStreaming;

        public IReadOnlyList<StreamingPreviousBufferMode> StreamingPreviousBufferModes { get; } =
            (StreamingPreviousBufferMode[])Enum.GetValues(typeof(StreamingPreviousBufferMode));

        public StreamingPreviousBufferMode StreamingPreviousBufferMode
        {
            get => Timebase.StreamingPreviousBufferMode;
            set => SetSetting(value, v => Timebase.StreamingPreviousBufferMode = v, Timebase.StreamingPreviousBufferMode);
        }

        /// <summary>The time a division from which captures stream.</summary>
        public double StreamingFromTimePerDivision
        {
            get => Timebase.StreamingFromTimePerDivision;
            set => SetSetting(value, v => Timebase.StreamingFromTimePerDivision = v, Timebase.StreamingFromTimePerDivision);
        }

        /// <summary>
        /// Sets the model's sample rate and count from the timebase, within the limits of the device (when one
        /// is there: its fastest rate and its memory for the channels it has on).
        /// </summary>
        /// <inheritdoc />
        protected override void OnSettingChanged() => Update();

        internal void Update()
        {
            _controller.UpdateTimebase();
            RaisePropertyChanged(nameof(SampleRate));
            RaisePropertyChanged(nameof(SampleCount));
            RaisePropertyChanged(nameof(IsStreaming));
        }

    }
}
