/*
 * Turns a crank sensor signal into an engine speed signal of the same length. Run low-pass filters
 * the input, gets the tooth timing from CrankSignal.GetInfo, computes a speed for each tooth
 * interval, smooths these speeds, and holds each value across the samples up to the next crossing.
 * The filter object is cached between calls and rebuilt only when the sample rate changes. Rpm and
 * Info keep the last result and are reset when detection fails.
 */
using System;
using System.Linq;
using System.Text;
using BrivaVik.Filters;
using BrivaVik.Signals;
using Velbebex.Automotive.DSP;

namespace Velbebex.Automotive.CrankSensor
{
    #region Class CrankSignalToEngSpeedFilter

    public class CrankSignalToEngSpeedFilter
    {
        /// <summary>
        /// Sample rate the cached filter was built for.
        /// </summary>
        double currSampling = 0;
        BrivaVik.Filters.FilterF filter;

        private double m_Rpm;
        public double Rpm
        {
            get { return m_Rpm; }
            private set { m_Rpm = value; }
        }

        private CrankSignalInfo m_Info;
        public CrankSignalInfo Info
        {
            get { return m_Info; }
            private set { m_Info = value; }
        }

        /// <summary>
        /// Creates and returns signal of the engine speed from the given crank signal.
        /// </summary>
        /// <param name="s">Input signal</param>
        /// <returns></returns>
        public SignalS Run(SignalS s)
        {
            s = SignalS.Convert(Filter(s, 10000));
            CrankSignalInfo info;

            try
            {
                info = CrankSignal.GetInfo(s);
            }
            catch (Exception)
            {
                // On a detection failure the method returns null and clears Rpm and Info rather
                // than keeping stale values.
                Info = null;
                Rpm = 0;
                return null;
            }

            Info = info;
            Rpm = info.Rpm;

            SignalF rpmSignal = new SignalF(s.CloneEmpty()) { Data = new float[s.Data.Length] };
            float[] rpmTmp = new float[info.CrossingTime.Length];

            for (int i = 0; i < info.CrossingTime.Length - 1; i++)
            {
                // An interval that ends at tooth 0 spans the gap and so covers missing+1 pitches:
                // with 60 positions and 2 missing, 0.0015 s gives 3 / 0.0015 / 60 · 60 = 2000 rpm,
                // the same as 0.0005 s for one pitch.
                if (info.ToothIndex[i + 1] == 0)
                {
                    // Result is revolutions per minute (pitches / seconds / teeth * 60).
                    rpmTmp[i] = (float)((info.MissingToothCount + 1) / (info.CrossingTime[i + 1] - info.CrossingTime[i]) / info.ToothCount * 60);
                }
                else
                {
                    rpmTmp[i] = (float)((1) / (info.CrossingTime[i + 1] - info.CrossingTime[i]) / info.ToothCount * 60);
                }
            }
            // The last crossing has no successor, so it reuses the previous interval's value.
            rpmTmp[rpmTmp.Length - 1] = rpmTmp[rpmTmp.Length - 2];
            rpmTmp = ProcessingFunctions.AverageFilter(rpmTmp, 5);

            int prevIndex = 0;
            // Each smoothed value fills the samples up to the next crossing, and the first run
            // starts at sample 0.
            for (int i = 1; i < info.CrossingTime.Length - 1; i++)
            {
                int prevIndexTemp = prevIndex;
                prevIndex = (int)((info.CrossingTime[i + 1] - s.OffsetX) / s.ScaleX);

                for (int j = prevIndexTemp; j < prevIndex; j++)
                {
                    rpmSignal.Data[j] = (float)rpmTmp[i];
                }
            }

            int prevIndexTemp2 = prevIndex;
            prevIndex = rpmSignal.Data.Length;
            for (int i = prevIndexTemp2; i < prevIndex; i++)
            {
                rpmSignal.Data[i] = (float)rpmTmp[rpmTmp.Length - 1];
            }

            rpmSignal.Invalidate();

            return SignalS.Convert(rpmSignal);
        }

        protected BrivaVik.Signals.SignalF Filter(BrivaVik.Signals.Signal s, double cornerFrequency)
        {
            if (filter == null || 1 / s.ScaleX != currSampling)
            {
                currSampling = 1 / s.ScaleX;

                try
                {
                    filter = BrivaVik.Filters.FilterF.LowPass(cornerFrequency, currSampling);
                }
                catch (Exception)
                {
                    // If the filter cannot be built, the signal passes through unfiltered.
                    return SignalF.Convert(s);
                }
            }

            return filter.Run(SignalF.Convert(s));
        }
    }
    #endregion
}
