using System;
using NorleFen.Probes;

namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>
    /// The channel options' settings: the probe, inversion, the bandwidth limit and the channel's own filtering
    /// of its samples (the DSP options).
    /// </summary>
    public sealed partial class ChannelSettings
    {
        private ProbeDefinition _probe;

        /// <summary>
        /// The probe on the channel; null while only <see cref="ProbeName"/> and <see cref="ProbeScaling"/> are
        /// known (e.g. from a file). Setting it sets those, and <see cref="ProbeUnit"/>, from the probe.
        /// </summary>
        public ProbeDefinition Probe
        {
            get => _probe;
            set
            {
                _probe = value;
                if (value == null)
                    return;
                ProbeName = value.Name;
                ProbeUnit = value.Unit;
                ProbeScaling = value.Table == null ? value.Gradient : (value.ToProbeUnits(1) - value.ToProbeUnits(0));
            }
        }

        /// <summary>Shows the channel upside down: each sample's sign is turned.</summary>
        public bool Invert { get; set; }

        /// <summary>The device's bandwidth limit; the device classes have no call for it, so it is not sent.</summary>
        public bool BandwidthLimit { get; set; }

        /// <summary>The low-pass filter of the channel's samples, at <see cref="LowPassFilterFrequency"/>.</summary>
        public bool LowPassFilter { get; set; }

        /// <summary>The low-pass filter's cut-off in hertz.</summary>
        public double LowPassFilterFrequency { get; set; } = 1000;

        /// <summary>
        /// Bits of resolution enhancement: each sample becomes the mean of the 4^bits samples around it
        /// (0 for none).
        /// </summary>
        public double ResolutionEnhancement { get; set; }

        /// <summary>The largest volts at the scope's input that <see cref="Range"/> needs.</summary>
        public double RangeInVolts => _probe?.InputVolts(Range) ?? Range / ProbeScaling;

        /// <summary>The volts at the scope's input that give the channel's reading <paramref name="reading"/>, its offset taken off.</summary>
        public double ToVolts(double reading) => _probe?.ToVolts(reading - Offset) ?? (reading - Offset) / ProbeScaling;

        /// <summary>
        /// Turns the volts read at the scope's input into the channel's samples: the probe's reading, inverted,
        /// moved by the offset, low-pass filtered and resolution enhanced as set. The offset is added after the
        /// inversion, so the trace shown moves by it whether the channel is inverted or not.
        /// </summary>
        /// <param name="volts">The volts read, one a sample.</param>
        /// <param name="interval">Seconds between samples.</param>
        public double[] Process(double[] volts, double interval)
        {
            var samples = new double[volts.Length];
            for (var i = 0; i < volts.Length; i++)
            {
                var reading = _probe?.ToProbeUnits(volts[i]) ?? volts[i] * ProbeScaling;
                samples[i] = (Invert ? -reading : reading) + Offset;
            }

            if (LowPassFilter && LowPassFilterFrequency > 0 && samples.Length > 0)
            {
                // A first-order low-pass: a resistor and capacitor of time constant 1 / (2 pi f).
                var alpha = interval / (interval + 1 / (2 * Math.PI * LowPassFilterFrequency));
                for (var i = 1; i < samples.Length; i++)
                    samples[i] = samples[i - 1] + alpha * (samples[i] - samples[i - 1]);
            }

            var width = (int)Math.Round(Math.Pow(4, ResolutionEnhancement));
            if (width > 1)
                samples = MovingAverage(samples, width);
            return samples;
        }

        /// <summary>The mean of the <paramref name="width"/> samples around each (fewer at the ends).</summary>
        private static double[] MovingAverage(double[] samples, int width)
        {
            var sums = new double[samples.Length + 1];
            for (var i = 0; i < samples.Length; i++)
                sums[i + 1] = sums[i] + samples[i];
            var result = new double[samples.Length];
            for (var i = 0; i < samples.Length; i++)
            {
                var first = Math.Max(0, i - width / 2);
                var last = Math.Min(samples.Length, first + width);
                result[i] = (sums[last] - sums[first]) / (last - first);
            }

            return result;
        }
    }
}
