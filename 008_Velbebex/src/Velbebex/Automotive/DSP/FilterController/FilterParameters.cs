/*
 * Holds a filter type and two cutoff frequencies, all fixed at construction, and runs the matching
 * Filtering routine on a signal. ApplyFilter picks the routine by Filter. Low pass reads only the
 * low cutoff, high pass only the high cutoff, and band pass and band reject read both. A cutoff
 * whose product with the signal's ScaleX is zero or negative makes the routine return its input
 * unchanged.
 */
using System;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP.FilterController
{
    public class FilterParameters
    {
        /// <summary>
        /// Tap count given to every FIR design, whichever filter type is chosen.
        /// </summary>
        public const int TapCount = 10000;

        private float mHighCutoffFrequency;

        private float mLowCutoffFrequency;

        private Filter mFilter;

        public FilterParameters(Filter filter, float lowCutoff, float highCutoff)
        {
            Filter = filter;
            LowCutoffFrequency = lowCutoff;
            HighCutoffFrequency = highCutoff;
        }

        public float HighCutoffFrequency
        {
            get { return mHighCutoffFrequency; }
            private set { mHighCutoffFrequency = value; }
        }

        public float LowCutoffFrequency
        {
            get { return mLowCutoffFrequency; }
            private set { mLowCutoffFrequency = value; }
        }

        public Filter Filter
        {
            get
            {
                return mFilter;
            }
            private set
            {
                mFilter = value;
            }
        }

        public SignalF ApplyFilter(SignalF input)
        {
            SignalF output;
            switch (Filter)
            {
                case Filter.None:
                    // No filtering: the caller gets back the same object it passed in, not a copy.
                    output = input;
                    break;
                case Filter.LowPass:
                    output = Filtering.ApplyLowPassFilter(input, LowCutoffFrequency, TapCount);
                    break;
                case Filter.HighPass:
                    output = Filtering.ApplyHighPassFilter(input, HighCutoffFrequency, TapCount);
                    break;
                case Filter.BandPass:
                    output = Filtering.ApplyBandPassFilter(input, LowCutoffFrequency, HighCutoffFrequency, TapCount);
                    break;
                case Filter.BandReject:
                    output = Filtering.ApplyBandRejectFilter(input, LowCutoffFrequency, HighCutoffFrequency, TapCount);
                    break;
                // Any Filter value other than the five named cases throws.
                default:
                    // Shouldn't happen
                    throw new Exception("Invalid filter.");
            }

            return output;
        }
    }
}
