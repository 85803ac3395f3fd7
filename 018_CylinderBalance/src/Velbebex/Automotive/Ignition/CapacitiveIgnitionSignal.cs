using System;
using BrivaVik.Signals;

namespace Velbebex.Automotive
{
    /// <summary>
    /// Ignition events from a capacitive pick-up on an HT lead. The pick-up can be clamped either
    /// way round, so the firing line shows as a large positive or negative spike.
    /// </summary>
    public static class CapacitiveIgnitionSignal
    {
        /// <summary>
        /// True when the firing spikes point downwards: the signal reaches further below its mean
        /// than above it.
        /// </summary>
        public static bool IsInverted(SignalS signal)
        {
            SignalF s = SignalF.Convert(signal);
            double mean = 0;
            foreach (float v in s.Data)
            {
                mean += v;
            }
            mean /= Math.Max(1, s.Data.Length);
            return mean - s.RangeY.Low > s.RangeY.High - mean;
        }

        /// <summary>
        /// Firing times: peaks above the halfway level between the mean and the maximum, with
        /// 2 ms of spark burn ignored after each. Null when there are none.
        /// </summary>
        public static double[] GetEvents(SignalS signal)
        {
            SignalF s = SignalF.Convert(signal);
            double mean = 0;
            foreach (float v in s.Data)
            {
                mean += v;
            }
            mean /= Math.Max(1, s.Data.Length);
            if (s.RangeY.High <= mean)
            {
                return null;
            }
            double[] events = SignalPeakDetector.Detect(s, (float)((mean + s.RangeY.High) / 2), 0.002);
            return events.Length == 0 ? null : events;
        }
    }
}
