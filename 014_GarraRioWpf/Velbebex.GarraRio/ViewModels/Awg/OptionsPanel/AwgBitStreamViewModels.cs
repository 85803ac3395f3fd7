using System;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.Reactive.Awg;
using Velbebex.GarraRio.Reactive.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    /// <summary>
    /// A bit stream panel: the bits, the volts of a 1 and of a 0, and the waveform they make. What is wrong
    /// (a character that is no bit, levels past the ±2 V output) is kept as errors of the property.
    /// </summary>
    public abstract partial class AwgBitStreamViewModel : ViewModelBase
    {
        private readonly AwgWaveform _waveform;
        private string _bitStream = string.Empty;
        private double _logicHighValue = 1;
        private double _logicLowValue;

        protected AwgBitStreamViewModel(AwgWaveform waveform)
        {
            _waveform = waveform;
            Generate = new RelayCommand(() => MakeWaveform(), () => !HasErrors && !string.IsNullOrEmpty(Bits()));
            ShouldDispose(WhenErrorsChanged.Subscribe(propertyName =>
            {
                RaisePropertyChanged(nameof(HasErrors));
                ((IRelayCommand)Generate).NotifyCanExecuteChanged();
            }));
        }

        /// <summary>The stream as typed.</summary>
        public string BitStream
        {
            get => _bitStream;
            set
            {
                if (!SetProperty(ref _bitStream, value ?? string.Empty))
                    return;
                SetError(nameof(BitStream), Bits() == null ? "The stream holds a character that is no " + Digits + "." : null);
            }
        }

        /// <summary>Volts of a 1.</summary>
        public double LogicHighValue
        {
            get => _logicHighValue;
            set
            {
                if (SetProperty(ref _logicHighValue, value))
                    CheckLevels();
            }
        }

        /// <summary>Volts of a 0.</summary>
        public double LogicLowValue
        {
            get => _logicLowValue;
            set
            {
                if (SetProperty(ref _logicLowValue, value))
                    CheckLevels();
            }
        }

        /// <summary>The swing between the levels.</summary>
        public double PeakToPeakVoltage => Math.Abs(LogicHighValue - LogicLowValue);

        /// <summary>Makes the waveform of the bits.</summary>
        public ICommand Generate { get; }

        /// <summary>The kind of digit the stream is typed in, for its error.</summary>
        protected abstract string Digits { get; }

        /// <summary>Makes the waveform of the bits; nothing while there are errors.</summary>
        public void MakeWaveform()
        {
            var bits = Bits();
            if (!HasErrors && !string.IsNullOrEmpty(bits))
                _waveform.FromBits(bits, LogicLowValue, LogicHighValue);
        }

        /// <summary>The stream as bits, or null when a character is not a digit of its kind.</summary>
        protected abstract string ToBits(string text);

        private string Bits() => ToBits(new string(BitStream.Where(c => !char.IsWhiteSpace(c)).ToArray()));

        private void CheckLevels()
        {
            RaisePropertyChanged(nameof(PeakToPeakVoltage));
            var limit = SignalGeneratorSettings.MaximumVolts;
            SetError(nameof(PeakToPeakVoltage), Math.Abs(LogicHighValue) > limit || Math.Abs(LogicLowValue) > limit
                ? "The levels lie within the output's ±" + limit + " V."
                : null);
        }

        private void SetError(string propertyName, string error) => SetErrors(propertyName, error == null ? null : new[] { error });
    }

    /// <summary>A bit stream typed in binary: "0110 1001".</summary>
    public sealed partial class AwgBinaryBitStreamViewModel : AwgBitStreamViewModel
    {
        public AwgBinaryBitStreamViewModel(AwgWaveform waveform)
            : base(waveform)
        {
        }

        protected override string Digits => "binary digit";

        protected override string ToBits(string text) => text.All(c => c == '0' || c == '1') ? text : null;
    }

    /// <summary>A bit stream typed in hexadecimal, four bits a digit, the most significant first: "A5" is 1010 0101.</summary>
    public sealed partial class AwgHexBitStreamViewModel : AwgBitStreamViewModel
    {
        public AwgHexBitStreamViewModel(AwgWaveform waveform)
            : base(waveform)
        {
        }

        protected override string Digits => "hexadecimal digit";

        protected override string ToBits(string text) =>
            text.All(Uri.IsHexDigit) ? string.Concat(text.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0'))) : null;
    }
}
