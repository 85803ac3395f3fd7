using System;

namespace Velbebex.GarraRio.Reactive.SignalGenerator
{
    /// <summary>The generator's waves: the device's built-in ones (their driver numbers), and the AWG's buffer.</summary>
    public enum SignalGeneratorWaveType
    {
        Sine = 0,
        Square = 1,
        Triangle = 2,
        RampUp = 3,
        RampDown = 4,
        Sinc = 5,
        Gaussian = 6,
        HalfSine = 7,
        DcVoltage = 8,
        WhiteNoise = 9,
        Arbitrary = 100
    }

    /// <summary>What starts the generator's output (the driver's numbers).</summary>
    public enum SignalGeneratorTriggerSource
    {
        None = 0,
        ScopeTrigger = 1,
        AuxIn = 2,
        ExtIn = 3,
        Manual = 4
    }

    /// <summary>How a trigger starts the output: on an edge, or while a gate is high or low.</summary>
    public enum SignalGeneratorTriggerType
    {
        Rising = 0,
        Falling = 1,
        GateHigh = 2,
        GateLow = 3
    }

    /// <summary>
    /// The signal generator: on or off, its wave (a built-in one or the arbitrary waveform the AWG editor
    /// made), frequency, peak-to-peak amplitude and offset, and what triggers it.
    /// <see cref="DeviceController.ApplySignalGenerator"/> sends it to the device.
    /// </summary>
    public sealed class SignalGeneratorSettings
    {
        /// <summary>The output swings within ±2 V.</summary>
        public const double MaximumVolts = 2;

        /// <summary>The highest frequency of the built-in waves.</summary>
        public const double MaximumFrequency = 1e6;

        /// <summary>The most samples the arbitrary waveform takes.</summary>
        public const int MaximumArbitrarySamples = 16384;

        private double[] _arbitraryWaveform = { 0 };

        public bool Enabled { get; set; }

        public SignalGeneratorWaveType WaveType { get; set; } = SignalGeneratorWaveType.Sine;

        /// <summary>Hertz: cycles of the wave, or plays of the arbitrary waveform, a second.</summary>
        public double Frequency { get; set; } = 1000;

        /// <summary>Volts peak to peak.</summary>
        public double Amplitude { get; set; } = 2;

        /// <summary>Volts the wave is moved up.</summary>
        public double Offset { get; set; }

        public SignalGeneratorTriggerSource TriggerSource { get; set; }

        public SignalGeneratorTriggerType TriggerType { get; set; }

        /// <summary>Volts at which an external trigger input triggers.</summary>
        public double ExtTriggerThreshold { get; set; }

        /// <summary>Cycles a trigger gives; 0 for as long as the output runs.</summary>
        public int CyclesPerTrigger { get; set; }

        /// <summary>
        /// The arbitrary waveform, samples between -1 and 1 played from first to last each period.
        /// </summary>
        /// <exception cref="ArgumentException">No samples, more than the device takes, or one outside -1 to 1.</exception>
        public double[] ArbitraryWaveform
        {
            get => _arbitraryWaveform;
            set
            {
                if (value == null || value.Length == 0 || value.Length > MaximumArbitrarySamples)
                    throw new ArgumentException("The arbitrary waveform takes 1 to " + MaximumArbitrarySamples + " samples.", nameof(value));
                if (Array.Exists(value, sample => !(sample >= -1 && sample <= 1)))
                    throw new ArgumentException("The arbitrary waveform's samples lie between -1 and 1.", nameof(value));
                _arbitraryWaveform = (double[])value.Clone();
            }
        }
    }
}
