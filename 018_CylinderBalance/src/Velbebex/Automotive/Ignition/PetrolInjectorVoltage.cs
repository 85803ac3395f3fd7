using System.Collections.Generic;
using BrivaVik.Signals;

namespace Velbebex.Automotive
{
    /// <summary>
    /// Injection events from the voltage at a petrol injector: the supply level while closed,
    /// pulled near 0 V while the injector is driven open, then a spike when it closes.
    /// </summary>
    public static class PetrolInjectorVoltage
    {
        /// <summary>
        /// Opening times: the falling edges through half the supply level. An injector opens once
        /// per engine cycle, so fewer than two openings, or more than one per cylinder of the
        /// shortest possible cycle, mean no usable trigger (null). The 1 ms after an edge is
        /// ignored so the closing spike's ringing gives no extra edge.
        /// </summary>
        public static double[] GetEvents(SignalS signal, int cylinderCount)
        {
            SignalF s = SignalF.Convert(signal);
            float[] data = s.Data;
            if (data.Length == 0)
            {
                return null;
            }
            // The supply level is the most common level: the median of the samples.
            var sorted = (float[])data.Clone();
            System.Array.Sort(sorted);
            float threshold = sorted[sorted.Length / 2] / 2;
            if (threshold <= 0)
            {
                return null;
            }
            int holdOff = (int)(0.001 / s.ScaleX);
            var events = new List<double>();
            int last = int.MinValue;
            for (int i = 1; i < data.Length; i++)
            {
                if (data[i - 1] >= threshold && data[i] < threshold && (last == int.MinValue || i - last > holdOff))
                {
                    events.Add(s.OffsetX + i * s.ScaleX);
                    last = i;
                }
            }
            // At 10000 rpm an engine cycle (two revolutions) lasts 12 ms.
            double maxEvents = cylinderCount * (s.RangeX.Length / 0.012 + 1);
            if (events.Count < 2 || events.Count > maxEvents)
            {
                return null;
            }
            return events.ToArray();
        }
    }
}
