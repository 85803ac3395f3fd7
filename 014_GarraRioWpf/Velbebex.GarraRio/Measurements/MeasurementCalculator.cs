using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVik.Measurements;

namespace Velbebex.Measurements
{
    /// <summary>
    /// Makes a measurement on the samples of a channel. Edges are where the waveform crosses the middle of its
    /// span (found by 021's <see cref="Crossings"/>, with a hysteresis band around the middle so that noise makes
    /// no edges), placed between samples by linear interpolation. A measurement the waveform does not allow (no
    /// whole cycle, a flat line) is NaN.
    /// </summary>
    public static class MeasurementCalculator
    {
        /// <summary>The hysteresis a new measurement takes: the band around the middle level, in percent of the span.</summary>
        public const double DefaultHysteresis = 1.5;

        /// <param name="samples">The channel's samples.</param>
        /// <param name="sampleInterval">Seconds between samples.</param>
        /// <param name="hysteresis">The band around the middle level that an edge has to cross, in percent of the
        /// waveform's span.</param>
        public static double Calculate(MeasurementType type, double[] samples, double sampleInterval, double hysteresis = DefaultHysteresis)
        {
            if (samples == null || samples.Length == 0)
                return double.NaN;

            switch (type)
            {
                case MeasurementType.Maximum:
                    return samples.Max();
                case MeasurementType.Minimum:
                    return samples.Min();
                case MeasurementType.PeakToPeak:
                    return samples.Max() - samples.Min();
                case MeasurementType.DcAverage:
                    return samples.Average();
                case MeasurementType.TrueRms:
                    return Math.Sqrt(samples.Average(value => value * value));
                case MeasurementType.AcRms:
                    var mean = samples.Average();
                    return Math.Sqrt(samples.Average(value => (value - mean) * (value - mean)));
            }

            var edges = new Edges(samples, hysteresis);
            switch (type)
            {
                case MeasurementType.CycleTime:
                    return edges.CycleSamples() * sampleInterval;
                case MeasurementType.Frequency:
                    return 1 / (edges.CycleSamples() * sampleInterval);
                case MeasurementType.HighPulseWidth:
                    return Edges.MeanWidth(edges.Rising, edges.Falling) * sampleInterval;
                case MeasurementType.LowPulseWidth:
                    return Edges.MeanWidth(edges.Falling, edges.Rising) * sampleInterval;
                case MeasurementType.DutyCycle:
                    return Edges.MeanWidth(edges.Rising, edges.Falling) / edges.CycleSamples() * 100;
                case MeasurementType.RiseTime:
                    return edges.TransitionSamples(true) * sampleInterval;
                case MeasurementType.FallTime:
                    return edges.TransitionSamples(false) * sampleInterval;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, "No such measurement.");
            }
        }

        /// <summary>
        /// The unit of a measurement's value on a channel in <paramref name="channelUnit"/>.
        /// </summary>
        public static string UnitOf(MeasurementType type, string channelUnit)
        {
            switch (type)
            {
                case MeasurementType.Frequency:
                    return "Hz";
                case MeasurementType.DutyCycle:
                    return "%";
                case MeasurementType.CycleTime:
                case MeasurementType.HighPulseWidth:
                case MeasurementType.LowPulseWidth:
                case MeasurementType.RiseTime:
                case MeasurementType.FallTime:
                    return "s";
                default:
                    return channelUnit;
            }
        }

        /// <summary>
        /// The rising and falling edges of a waveform, in samples from its start.
        /// </summary>
        internal sealed class Edges
        {
            private readonly double[] _samples;
            private readonly double _minimum;
            private readonly double _span;

            public Edges(double[] samples, double hysteresis)
            {
                _samples = samples;
                _minimum = samples.Min();
                _span = samples.Max() - _minimum;
                if (_span <= 0)
                {
                    Rising = Falling = new double[0];
                    return;
                }

                var middle = Level(50);
                var band = _span * hysteresis / 100 / 2;
                RisingIndices = Crossings.Find(samples, middle, band, 0, CrossingTypes.Positive);
                Rising = RisingIndices.Select(index => CrossingAt(index, middle)).ToArray();
                FallingIndices = Crossings.Find(samples, middle, band, 0, CrossingTypes.Negative);
                Falling = FallingIndices.Select(index => CrossingAt(index, middle)).ToArray();
            }

            /// <summary>The samples at (just past) each rising crossing of the middle level.</summary>
            public int[] RisingIndices { get; } = new int[0];

            /// <summary>The samples at (just past) each falling crossing of the middle level.</summary>
            public int[] FallingIndices { get; } = new int[0];

            public double[] Rising { get; }

            public double[] Falling { get; }

            /// <summary>The mean distance between rising edges; NaN without two of them.</summary>
            public double CycleSamples()
            {
                return Rising.Length < 2 ? double.NaN : (Rising[Rising.Length - 1] - Rising[0]) / (Rising.Length - 1);
            }

            /// <summary>
            /// The mean distance from each edge of <paramref name="from"/> to the next edge of <paramref name="to"/>.
            /// </summary>
            public static double MeanWidth(double[] from, double[] to)
            {
                var widths = new List<double>();
                foreach (var start in from)
                {
                    var end = to.FirstOrDefault(edge => edge > start);
                    if (end > start)
                        widths.Add(end - start);
                }

                return widths.Count == 0 ? double.NaN : widths.Average();
            }

            /// <summary>
            /// The mean time the rising (or falling) edges take between 10 % and 90 % of the span; NaN without one.
            /// </summary>
            public double TransitionSamples(bool rising)
            {
                var times = TransitionSamplesEach(rising).Where(time => !double.IsNaN(time)).ToList();
                return times.Count == 0 ? double.NaN : times.Average();
            }

            /// <summary>
            /// The time each rising (or falling) edge of <see cref="RisingIndices"/> (or <see cref="FallingIndices"/>)
            /// takes between 10 % and 90 % of the span; NaN for an edge that the waveform cuts off at either end.
            /// </summary>
            public double[] TransitionSamplesEach(bool rising)
            {
                double low = Level(10), high = Level(90);
                var from = rising ? low : high;
                var to = rising ? high : low;
                return (rising ? RisingIndices : FallingIndices).Select(index =>
                {
                    var before = index - 1;
                    while (before >= 0 && Beyond(_samples[before], from, rising))
                        before--;
                    var after = index;
                    while (after < _samples.Length && !Beyond(_samples[after], to, rising))
                        after++;
                    return before < 0 || after >= _samples.Length ? double.NaN : Interpolate(after - 1, to) - Interpolate(before, from);
                }).ToArray();
            }

            /// <summary>Whether the value lies past <paramref name="level"/> in the edge's direction.</summary>
            private static bool Beyond(double value, double level, bool rising)
            {
                return rising ? value > level : value < level;
            }

            private double Level(double percent)
            {
                return _minimum + _span * percent / 100;
            }

            private double CrossingAt(int index, double level)
            {
                return index == 0 ? 0 : Interpolate(index - 1, level);
            }

            /// <summary>Where the line from sample <paramref name="index"/> to the next one meets the level.</summary>
            private double Interpolate(int index, double level)
            {
                var a = _samples[index];
                var b = _samples[index + 1];
                return b == a ? index : index + (level - a) / (b - a);
            }
        }
    }
}
