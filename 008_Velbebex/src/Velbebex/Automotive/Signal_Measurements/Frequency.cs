using System;
using System.Diagnostics;
using BrivaVik.Signals;
using BrivaVik.Units;
using static Velbebex.Automotive.DSP.CrossingPoints;

namespace Velbebex.Automotive.Signal_Measurements
{
    /// <summary>
    /// Frequency of a sampled signal, taken from the average spacing of its crossing points.
    /// </summary>
    public class Frequency : IMeasurement
    {
        const string name = "Frequency";

        public string Name
        {
            get { return name; }
        }

        private double result = 0;

        public double Result
        {
            get { return result; }

            private set { result = value; }
        }

        public SIDerivedUnit Unit
        {
            get { return new BrivaVik.Units.Frequency(); }
        }

        public static double Measurement(SignalF signal)
        {
            return Measurement(signal, 0, signal.Length);
        }

        /// <summary>
        /// start and end are not used; the whole signal is always measured.
        /// </summary>
        public static double Measurement(SignalF signal, int start, int end)
        {
            try
            {
                // Returns 0 when the signal has no crossings.
                int[] crossings = Velbebex.Automotive.DSP.CrossingPoints.Crossings(signal);
                if (crossings.Length == 0)
                {
                    return 0;
                }

                int periodCount = 0;
                double total = 0;
                // Two crossings make one cycle, so each period spans crossings i and i+2; e.g.
                // crossings at 0, 0.5 and 1.0 s give one period of 1 s.
                for (int i = 0; i + 2 < crossings.Length; i++)
                {
                    // Absolute values are taken because crossing indices may carry a sign.
                    int ap = Math.Abs(crossings[i + 2]);
                    int sp = Math.Abs(crossings[i]);
                    total += signal.ConvertX(ap) - signal.ConvertX(sp);
                    periodCount++;
                }
                // With fewer than three crossings periodCount stays 0, so period is NaN and the result is
                // NaN, not 0.
                double period = total / periodCount;

                // Frequency is the inverse of period.  Normal thought process is measure the rate within
                // 1 second, but this method uses the average time between circuit state changes (2 per cycle).
                return 1 / period;
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as a frequency of 0.
                Trace.WriteLine("Frequency::Measurement Fail = " + e);
            }
            return 0;
        }

        public static int ID()
        {
            // The ID depends on string.GetHashCode, which is not guaranteed stable across runtimes
            // or processes.
            return name.GetHashCode();
        }

        public void PerformMeasurement(SignalF signal)
        {
            Result = Measurement(signal);
        }

        /// <summary>
        /// Orders measurements by their result.
        /// </summary>
        public int CompareTo(IMeasurement other)
        {
            return other == null ? 1 : Result.CompareTo(other.Result);
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
