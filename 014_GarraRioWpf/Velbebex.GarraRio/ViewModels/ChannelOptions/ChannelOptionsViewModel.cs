using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.Devices;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.ViewModels.Measurements;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One range button of a channel: the range in the probe's unit, and whether the probe can reach it
    /// (a range that needs more than the scope's largest input range is shown, but cannot be chosen).
    /// </summary>
    public sealed partial class ChannelRangeViewModel : ViewModelBase
    {
        private bool _isSelected;

        internal ChannelRangeViewModel(ChannelOptionsViewModel owner, double range, string unit, bool isAvailable)
        {
            Range = range;
            IsAvailable = isAvailable;
            Text = "\u00B1" + ChannelOptionsViewModel.Format(range, unit);
            Select = new RelayCommand(() => owner.Range = Range, () => IsAvailable);
        }

        public double Range { get; }

        /// <summary>The range as the button shows it, e.g. "±5 V".</summary>
        public string Text { get; }

        /// <summary>False when the probe cannot reach the range.</summary>
        public bool IsAvailable { get; }

        public bool IsSelected
        {
            get => _isSelected;
            internal set => SetProperty(ref _isSelected, value);
        }

        public ICommand Select { get; }
    }

    /// <summary>
    /// The options of one input channel (the channel options panel and its tabs): on or off, range,
    /// coupling, analogue offset, bandwidth limit, inversion, the probe, and the DSP options (low-pass filter,
    /// resolution enhancement). Each setting goes to the scope model's <see cref="ChannelSettings"/>. The
    /// channel's frequency is counted on each capture.
    /// </summary>
    public sealed partial class ChannelOptionsViewModel : SettingsViewModelBase
    {
        private readonly ChannelSettings _settings;
        private string _frequencyText = MeasurementLozengeViewModel.NoValueText;
        private readonly TimebaseSettings _timebase;

        public ChannelOptionsViewModel(DeviceController controller, ChannelSettings settings)
        {
            _settings = settings;
            _timebase = controller.ScopeModel.Timebase;
            var library = controller.ScopeModel.Probes;
            if (settings.Probe == null)
                settings.Probe = library.Find(settings.ProbeName) ?? library.X1;
            Ranges = new ObservableCollection<ChannelRangeViewModel>();
            ZeroOffset = new RelayCommand(() => ZeroOffsets(controller));
            Probe = new ChannelProbeOptionViewModel(this, library);
            RebuildRanges();
            Action<WaveformBuffer> onCaptured = buffer => AreaSynchronizer.OnMainThread(() => CountFrequency(buffer));
            controller.ScopeModel.BufferAdded += onCaptured;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => controller.ScopeModel.BufferAdded -= onCaptured));
        }

        /// <summary>The channel's letter.</summary>
        public string Name => _settings.Name;

        internal ChannelSettings Settings => _settings;

        public bool Enabled
        {
            get => _settings.Enabled;
            set => SetSetting(value, v => _settings.Enabled = v, _settings.Enabled);
        }

        /// <summary>The probe's unit, in which range and offset are given.</summary>
        public string Unit => _settings.ProbeUnit;

        public ObservableCollection<ChannelRangeViewModel> Ranges { get; }

        /// <summary>
        /// The range, from -Range to +Range in the probe's unit.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The probe does not offer the range, or cannot reach it.</exception>
        public double Range
        {
            get => _settings.Range;
            set
            {
                var choice = Ranges.FirstOrDefault(r => Math.Abs(r.Range - value) <= 1e-9 * Math.Abs(value));
                if (choice == null || !choice.IsAvailable)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The probe cannot reach this range.");
                if (SetSetting(choice.Range, v => _settings.Range = v, _settings.Range))
                {
                    RaisePropertyChanged(nameof(RangeText));
                    MarkSelectedRange();
                }
            }
        }

        /// <summary>The range as the channel's button shows it.</summary>
        public string RangeText => "\u00B1" + Format(_settings.Range, Unit);

        /// <summary>The couplings the ps4000a has.</summary>
        public IReadOnlyList<ChannelCouplings> Couplings { get; } = new[] { ChannelCouplings.DC, ChannelCouplings.AC };

        public ChannelCouplings Coupling
        {
            get => _settings.Coupling;
            set => SetSetting(value, v => _settings.Coupling = v, _settings.Coupling);
        }

        /// <summary>The analogue offset in the probe's unit.</summary>
        public double AnalogOffset
        {
            get => _settings.Offset;
            set
            {
                if (SetSetting(value, v => _settings.Offset = v, _settings.Offset))
                    RaisePropertyChanged(nameof(AnalogOffsetNumber));
            }
        }

        /// <summary>The analogue offset as its calculator box takes it.</summary>
        public EngineeringNumber AnalogOffsetNumber { get => Number(AnalogOffset, _settings); set => AnalogOffset = value.Value; }

        /// <summary>The offsets the box takes: the channel's range.</summary>
        public IRange AnalogOffsetRange => RangeOf(_settings);

        /// <summary>
        /// Asks for the signals to be taken off the channels, sets each channel's offset to cancel what it reads
        /// on a capture (<see cref="ZeroOffsetConfirmationViewModel"/>) and shows what was set.
        /// </summary>
        public ICommand ZeroOffset { get; }

        /// <summary>The channel's frequency on the latest capture, as its view shows it, e.g. "5 kHz".</summary>
        public string FrequencyText
        {
            get => _frequencyText;
            private set => SetProperty(ref _frequencyText, value);
        }

        public bool BandwidthLimit
        {
            get => _settings.BandwidthLimit;
            set => SetSetting(value, v => _settings.BandwidthLimit = v, _settings.BandwidthLimit);
        }

        public bool Invert
        {
            get => _settings.Invert;
            set => SetSetting(value, v => _settings.Invert = v, _settings.Invert);
        }

        public bool LowPassFilter
        {
            get => _settings.LowPassFilter;
            set => SetSetting(value, v => _settings.LowPassFilter = v, _settings.LowPassFilter);
        }

        /// <summary>The low-pass filter's cut-off in hertz.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Not above 0 Hz.</exception>
        public double LowPassFilterFrequency
        {
            get => _settings.LowPassFilterFrequency;
            set
            {
                if (!(value > 0) || double.IsInfinity(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The cut-off is a frequency above 0 Hz.");
                if (SetSetting(value, v => _settings.LowPassFilterFrequency = v, _settings.LowPassFilterFrequency))
                    RaisePropertyChanged(nameof(LowPassFilterFrequencyNumber));
            }
        }

        /// <summary>The cut-off as its calculator box takes it.</summary>
        public EngineeringNumber LowPassFilterFrequencyNumber { get => new EngineeringNumber((float)LowPassFilterFrequency, EngineeringUnit.Hertz); set => LowPassFilterFrequency = value.Value; }

        /// <summary>The cut-offs the box takes: from one cycle a capture to half the capture's sample rate.</summary>
        public IRange LowPassFilterFrequencyRange =>
            new Range<EngineeringNumber>(new EngineeringNumber((float)(1 / _timebase.CollectionTime), EngineeringUnit.Hertz), new EngineeringNumber((float)(_timebase.SampleRate / 2), EngineeringUnit.Hertz));

        /// <summary>The bits of resolution enhancement the DSP tab offers: 0 (off) to 4 in half bits.</summary>
        public IReadOnlyList<double> ResolutionEnhancementChoices { get; } = Enumerable.Range(0, 9).Select(i => i / 2d).ToList();

        /// <exception cref="ArgumentOutOfRangeException">Not one of <see cref="ResolutionEnhancementChoices"/>.</exception>
        public double ResolutionEnhancement
        {
            get => _settings.ResolutionEnhancement;
            set
            {
                if (!ResolutionEnhancementChoices.Contains(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Resolution is enhanced by 0 to 4 bits in half bits.");
                SetSetting(value, v => _settings.ResolutionEnhancement = v, _settings.ResolutionEnhancement);
            }
        }

        /// <summary>The probe list of the probes tab.</summary>
        public ChannelProbeOptionViewModel Probe { get; }

        /// <summary>
        /// A new probe on the channel: the ranges are the probe's; the range stays if the probe can reach it,
        /// else it becomes the probe's nearest range that it can.
        /// </summary>
        internal void OnProbeChanged()
        {
            RebuildRanges();
            var available = Ranges.Where(r => r.IsAvailable).ToList();
            if (available.Count > 0 && !available.Any(r => r.Range == _settings.Range))
                _settings.Range = available.OrderBy(r => Math.Abs(Math.Log(r.Range / _settings.Range))).First().Range;
            MarkSelectedRange();
            RaisePropertyChanged(nameof(Unit));
            RaisePropertyChanged(nameof(Range));
            RaisePropertyChanged(nameof(RangeText));
        }

        /// <summary>Settings applied to the channel (a reset, a file opened): its probe's ranges and mark and every value are read again.</summary>
        internal void OnSettingsApplied()
        {
            RebuildRanges();
            Probe.MarkSelected();
            Invalidate();
        }

        /// <summary>A value of <paramref name="channel"/> in its probe's unit, as a calculator box shows it.</summary>
        internal static EngineeringNumber Number(double value, ChannelSettings channel) =>
            new EngineeringNumber((float)value, new EngineeringUnit(channel.ProbeUnit, channel.ProbeUnit, true));

        /// <summary>The values a calculator box takes in <paramref name="channel"/>'s unit: -Range to +Range.</summary>
        internal static IRange RangeOf(ChannelSettings channel) => new Range<EngineeringNumber>(Number(-channel.Range, channel), Number(channel.Range, channel));

        internal static string Format(double value, string unit)
        {
            var number = new Velbebex.Common.EngineeringNumber((float)value, new Velbebex.Common.EngineeringUnit(unit, unit, true));
            var text = number.ToString(2);
            // "5.00 V" reads "5 V": the zeros after the point go.
            var space = text.IndexOf(' ');
            var digits = text.Substring(0, space);
            if (digits.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                digits = digits.TrimEnd('0').TrimEnd(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray());
            return digits + text.Substring(space);
        }

        private void ZeroOffsets(DeviceController controller)
        {
            var dialogs = VelbebexIoC.Default.Resolve<IDialogService>();
            using (var confirmation = new ZeroOffsetConfirmationViewModel(controller))
            {
                dialogs.ShowModal(confirmation);
                if (confirmation.Results != null)
                    using (var results = new ZeroOffsetResultsViewModel(controller.ScopeModel, confirmation.Results))
                        dialogs.ShowModal(results);
            }

            RaisePropertyChanged(nameof(AnalogOffset));
            RaisePropertyChanged(nameof(AnalogOffsetNumber));
        }

        private void CountFrequency(WaveformBuffer buffer)
        {
            var samples = buffer.Channels.FirstOrDefault(channel => channel.Name == Name);
            var frequency = samples == null ? double.NaN : MeasurementCalculator.Calculate(MeasurementType.Frequency, samples.Samples, buffer.SampleInterval);
            FrequencyText = double.IsNaN(frequency) ? MeasurementLozengeViewModel.NoValueText : Format(frequency, "Hz");
        }

        private void RebuildRanges()
        {
            var probe = _settings.Probe;
            Ranges.Clear();
            foreach (var range in probe.Ranges)
                Ranges.Add(new ChannelRangeViewModel(this, range, probe.Unit, probe.CanReach(range)));
            MarkSelectedRange();
        }

        private void MarkSelectedRange()
        {
            foreach (var range in Ranges)
                range.IsSelected = range.Range == _settings.Range;
        }

    }
}
