using System;
using BrivaVik.Signals;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// Makes the channel the scope delivers in a cylinder balance capture: the AC ripple of an
    /// alternator driven by an idling four-stroke engine. Each firing speeds the crank up by its
    /// cylinder's strength, and the ripple frequency follows the crank speed.
    /// </summary>
    internal static class AlternatorRipple
    {
        /// <summary>The capture rate of ConfigureRapidCapture: 156.25 kS/s.</summary>
        public const double SampleInterval = 6.4e-6;

        /// <summary>Ripple cycles per crank revolution (pulley 3:1, 6 pole pairs, 3-phase full-wave rectified).</summary>
        private const double RippleCyclesPerRevolution = 108;

        /// <summary>±1 V range in 16-bit counts, as the scope delivers it.</summary>
        private const double VoltsPerCount = 1.0 / 32767;

        public static SignalS Generate(double rpm, double[] strengths, double seconds, double rippleVolts)
        {
            int cylinders = strengths.Length;
            int n = (int)(seconds / SampleInterval);
            var data = new short[n];
            double revolutions = 0;
            double phase = 0;
            var noise = new Random(1);
            for (int i = 0; i < n; i++)
            {
                // Firing intervals: a four-stroke fires every 2/cylinders revolutions; cylinder k
                // fires at the start of interval k of each cycle, speeds the crank up by its
                // strength until mid-interval, and the next compression slows it back down.
                double intervals = revolutions * cylinders / 2.0;
                int k = (int)Math.Floor(intervals) % cylinders;
                double within = intervals - Math.Floor(intervals);
                double speed = rpm / 60.0 * (1 + 0.03 * strengths[k] * (1 - Math.Cos(2 * Math.PI * within)) / 2);
                revolutions += speed * SampleInterval;
                phase += speed * RippleCyclesPerRevolution * SampleInterval;
                double volts = rippleVolts * Math.Sin(2 * Math.PI * phase) + 0.002 * (noise.NextDouble() - 0.5);
                data[i] = (short)Math.Round(volts / VoltsPerCount);
            }
            return new SignalS(n, SampleInterval, VoltsPerCount, data);
        }
    }
}
