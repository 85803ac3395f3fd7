using System.Collections.Generic;
using BrivaVik.Signals;

namespace Velbebex.Automotive
{
    /// <summary>
    /// Finds the peaks of a signal: each run of samples above a threshold gives one event, at the
    /// time of its largest sample.
    /// </summary>
    public static class SignalPeakDetector
    {
        /// <summary>
        /// Returns the peak times (in the signal's x units) of every run above threshold.
        /// </summary>
        public static double[] Detect(SignalF signal, float threshold)
        {
            return Detect(signal, threshold, 0);
        }

        /// <summary>
        /// As Detect, but a run that starts less than holdOff (x units) after the previous peak
        /// belongs to that peak (ringing after a spark or an injector closing).
        /// </summary>
        internal static double[] Detect(SignalF signal, float threshold, double holdOff)
        {
            float[] data = signal.Data;
            var peaks = new List<double>();
            int holdOffSamples = (int)(holdOff / signal.ScaleX);
            int peakIndex = -1;
            int lastPeak = int.MinValue;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] > threshold)
                {
                    if (peakIndex < 0)
                    {
                        if (lastPeak != int.MinValue && i - lastPeak < holdOffSamples)
                        {
                            continue;
                        }
                        peakIndex = i;
                    }
                    else if (data[i] > data[peakIndex])
                    {
                        peakIndex = i;
                    }
                }
                else if (peakIndex >= 0)
                {
                    peaks.Add(signal.OffsetX + peakIndex * signal.ScaleX);
                    lastPeak = peakIndex;
                    peakIndex = -1;
                }
            }
            if (peakIndex >= 0)
            {
                peaks.Add(signal.OffsetX + peakIndex * signal.ScaleX);
            }
            return peaks.ToArray();
        }
    }
}
