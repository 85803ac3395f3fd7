using System;
using System.Linq;
using Velbebex.GarraRio.CircularDataBuffer;

namespace Velbebex.GarraRio.Tests.Measurements
{
    /// <summary>
    /// Buffers the area-26 tests make: a microsecond a sample, channels of known shapes.
    /// </summary>
    internal static class TestWaveforms
    {
        public const double Interval = 1e-6;

        /// <summary>
        /// A trapezoid wave between 0 and <paramref name="high"/> volts: <paramref name="period"/> samples a period,
        /// rising over the first 10 samples, high to the middle, falling over 10 samples, low to the end.
        /// </summary>
        public static double[] Trapezoid(int count, int period, double high)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var k = i % period;
                var level = k < 10 ? k / 10.0 : k < period / 2 ? 1 : k < period / 2 + 10 ? 1 - (k - period / 2) / 10.0 : 0;
                return level * high;
            }).ToArray();
        }

        public static double[] Sine(int count, int period, double amplitude)
        {
            return Enumerable.Range(0, count).Select(i => amplitude * Math.Sin(2 * Math.PI * i / period)).ToArray();
        }

        /// <summary>A buffer of the channels A, B ... in volts, triggered at sample 0.</summary>
        public static WaveformBuffer Buffer(params double[][] channels)
        {
            return new WaveformBuffer(Interval, 0, channels.Select((samples, c) => new ChannelSamples(((char)('A' + c)).ToString(), "V", samples)).ToList());
        }
    }
}
