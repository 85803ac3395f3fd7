using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.Devices;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.SignalGenerator
{
    /// <summary>
    /// The signal generator's options panel: on or off, the wave (a built-in one, or the arbitrary waveform
    /// of the AWG editor), frequency, amplitude and offset (basic tab), and what triggers it (triggers tab).
    /// Each change is sent to the device; what the device refuses is shown in <see cref="Error"/>.
    /// </summary>
    public sealed partial class SignalGeneratorOptionsViewModel : SettingsViewModelBase
    {
        private readonly DeviceController _controller;
        private string _error;

        public SignalGeneratorOptionsViewModel(DeviceController controller)
        {
            _controller = controller;
            ManualTrigger = new RelayCommand(() => Send(() => _controller.TriggerSignalGenerator(true)),
                () => _controller.Device != null && Settings.TriggerSource == SignalGeneratorTriggerSource.Manual);
        }

        internal SignalGeneratorSettings Settings => _controller.ScopeModel.SignalGenerator;

        public bool Enabled
        {
            get => Settings.Enabled;
            set => SetSetting(value, v => Settings.Enabled = v, Settings.Enabled);
        }

        public IReadOnlyList<SignalGeneratorWaveType> WaveTypes { get; } = (SignalGeneratorWaveType[])Enum.GetValues(typeof(SignalGeneratorWaveType));

        public SignalGeneratorWaveType WaveType
        {
            get => Settings.WaveType;
            set => SetSetting(value, v => Settings.WaveType = v, Settings.WaveType);
        }

        /// <summary>Hertz.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Not above 0 Hz, or above the built-in waves' highest.</exception>
        public double Frequency
        {
            get => Settings.Frequency;
            set
            {
                if (!(value > 0) || (WaveType != SignalGeneratorWaveType.Arbitrary && value > SignalGeneratorSettings.MaximumFrequency))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The generator gives above 0 Hz to " + SignalGeneratorSettings.MaximumFrequency + " Hz.");
                SetSetting(value, v => Settings.Frequency = v, Settings.Frequency);
            }
        }

        /// <summary>Volts peak to peak.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Below 0, or past what the ±2 V output swings with the offset.</exception>
        public double Amplitude
        {
            get => Settings.Amplitude;
            set
            {
                CheckOutput(value, Settings.Offset);
                SetSetting(value, v => Settings.Amplitude = v, Settings.Amplitude);
            }
        }

        /// <exception cref="ArgumentOutOfRangeException">Past what the ±2 V output swings with the amplitude.</exception>
        public double Offset
        {
            get => Settings.Offset;
            set
            {
                CheckOutput(Settings.Amplitude, value);
                SetSetting(value, v => Settings.Offset = v, Settings.Offset);
            }
        }

        /// <summary>The frequency as its calculator box takes it.</summary>
        public EngineeringNumber FrequencyNumber
        {
            get => new EngineeringNumber((float)Frequency, EngineeringUnit.Hertz);
            set
            {
                Frequency = Math.Max(FrequencyRange.Min.Value, Math.Min(FrequencyRange.Max.Value, value.Value));
                RaisePropertyChanged();
            }
        }

        /// <summary>From 1 mHz to the built-in waves' highest; the arbitrary waveform's has no highest.</summary>
        public IRange FrequencyRange => new Range<EngineeringNumber>(new EngineeringNumber(1e-3f, EngineeringUnit.Hertz),
            new EngineeringNumber(WaveType == SignalGeneratorWaveType.Arbitrary ? float.MaxValue : (float)SignalGeneratorSettings.MaximumFrequency, EngineeringUnit.Hertz));

        /// <summary>The amplitude as its calculator box takes it.</summary>
        public EngineeringNumber AmplitudeNumber
        {
            get => Volts(Amplitude);
            set
            {
                Amplitude = Math.Max(0, Math.Min(MostAmplitude, value.Value));
                RaisePropertyChanged();
            }
        }

        /// <summary>From 0 V to what the output swings with the offset, in the driver's microvolts.</summary>
        public IRange AmplitudeRange => new Range<EngineeringNumber>(Volts(0), Volts(MostAmplitude), Volts(1e-6));

        /// <summary>The offset as its calculator box takes it.</summary>
        public EngineeringNumber OffsetNumber
        {
            get => Volts(Offset);
            set
            {
                Offset = Math.Max(-MostOffset, Math.Min(MostOffset, value.Value));
                RaisePropertyChanged();
            }
        }

        /// <summary>What the output swings with the amplitude, either way, in the driver's microvolts.</summary>
        public IRange OffsetRange => new Range<EngineeringNumber>(Volts(-MostOffset), Volts(MostOffset), Volts(1e-6));

        private double MostAmplitude => 2 * (SignalGeneratorSettings.MaximumVolts - Math.Abs(Offset));

        private double MostOffset => SignalGeneratorSettings.MaximumVolts - Amplitude / 2;

        public IReadOnlyList<SignalGeneratorTriggerSource> TriggerSources { get; } = (SignalGeneratorTriggerSource[])Enum.GetValues(typeof(SignalGeneratorTriggerSource));

        public SignalGeneratorTriggerSource TriggerSource
        {
            get => Settings.TriggerSource;
            set
            {
                SetSetting(value, v => Settings.TriggerSource = v, Settings.TriggerSource);
                ((IRelayCommand)ManualTrigger).NotifyCanExecuteChanged();
            }
        }

        public IReadOnlyList<SignalGeneratorTriggerType> TriggerTypes { get; } = (SignalGeneratorTriggerType[])Enum.GetValues(typeof(SignalGeneratorTriggerType));

        public SignalGeneratorTriggerType TriggerType
        {
            get => Settings.TriggerType;
            set => SetSetting(value, v => Settings.TriggerType = v, Settings.TriggerType);
        }

        /// <summary>Volts at which the external trigger input triggers.</summary>
        public double ExtTriggerThreshold
        {
            get => Settings.ExtTriggerThreshold;
            set => SetSetting(value, v => Settings.ExtTriggerThreshold = v, Settings.ExtTriggerThreshold);
        }

        /// <summary>The external trigger's threshold as its calculator box takes it.</summary>
        public EngineeringNumber ExtTriggerThresholdNumber
        {
            get => Volts(ExtTriggerThreshold);
            set
            {
                ExtTriggerThreshold = Math.Max(short.MinValue / 1000.0, Math.Min(short.MaxValue / 1000.0, value.Value));
                RaisePropertyChanged();
            }
        }

        /// <summary>The volts the driver's threshold holds: its millivolts in 16 bits.</summary>
        public IRange ExtTriggerThresholdRange { get; } =
            new Range<EngineeringNumber>(Volts(short.MinValue / 1000.0), Volts(short.MaxValue / 1000.0), Volts(1e-3));

        /// <summary>Cycles a trigger gives; 0 for as long as the output runs.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Below 0.</exception>
        public int CyclesPerTrigger
        {
            get => Settings.CyclesPerTrigger;
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "A trigger gives 0 cycles or more.");
                SetSetting(value, v => Settings.CyclesPerTrigger = v, Settings.CyclesPerTrigger);
            }
        }

        /// <summary>Triggers the generator by hand, when its trigger source is manual.</summary>
        public ICommand ManualTrigger { get; }

        /// <summary>What the device refused last; null when it took the settings.</summary>
        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        /// <summary>Sends the settings to the device (as each change does).</summary>
        public void Apply() => Send(_controller.ApplySignalGenerator);

        /// <inheritdoc />
        protected override void OnSettingChanged() => Apply();

        private void Send(Action send)
        {
            try
            {
                send();
                Error = null;
            }
            catch (ConverterDriverErrorException exception)
            {
                Error = exception.Message;
            }
        }

        private static EngineeringNumber Volts(double value) => new EngineeringNumber((float)value, EngineeringUnit.Volts);

        private static void CheckOutput(double amplitude, double offset)
        {
            if (!(amplitude >= 0) || !(Math.Abs(offset) + amplitude / 2 <= SignalGeneratorSettings.MaximumVolts))
                throw new ArgumentOutOfRangeException(nameof(amplitude), amplitude, "The output swings within ±" + SignalGeneratorSettings.MaximumVolts + " V.");
        }

    }

    /// <summary>The signal generator's button in the toolbar tray: whether it is on; a click shows its options panel.</summary>
    public sealed partial class SignalGeneratorGroupViewModel : ViewModelBase
    {
        public SignalGeneratorGroupViewModel(SignalGeneratorOptionsViewModel options, Action showPanel)
        {
            Options = options;
            ShowPanel = new RelayCommand(showPanel);
            System.ComponentModel.PropertyChangedEventHandler onChanged = (sender, e) =>
            {
                if (e.PropertyName == nameof(SignalGeneratorOptionsViewModel.Enabled))
                    RaisePropertyChanged(nameof(Enabled));
            };
            options.PropertyChanged += onChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => options.PropertyChanged -= onChanged));
        }

        public SignalGeneratorOptionsViewModel Options { get; }

        public bool Enabled => Options.Enabled;

        public ICommand ShowPanel { get; }
    }
}
