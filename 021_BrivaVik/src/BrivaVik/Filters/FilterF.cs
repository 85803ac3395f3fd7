using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex;
using NorleFen.Performance;
using Converters;

namespace BrivaVik.Filters
{
    /// <summary>
    /// Represents a time domain FIR filter.
    /// Internally it uses an array of floats to do the complete filtering
    /// operation in single precision.
    /// This is the fastest FIR filter provided, but it is subject to numeric
    /// instability. Only use it for applications where the number of taps is
    /// small and the coefficients are in the order of 1.
    /// </summary>
    public class FilterF
    {
        /// <summary>
        /// Native filter state that holds the coefficients and delay line; it is released only in
        /// the finalizer.
        /// </summary>
        protected IFIR32State pState;

        protected int tapCount;
        protected WindowType windowType;

        /// <summary>
        /// Generates a standard low pass filter.
        /// </summary>
        /// <param name="CornerFrequency">Corner frequency.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterF LowPass(double CornerFrequency,
            double SamplingFrequency)
        {
            // Taps grow as the corner drops relative to sampling: 1000 Hz sampling with a 50 Hz
            // corner gives 10 taps, and never fewer than 7.
            return new FilterF(FilterType.LowPass, CornerFrequency / SamplingFrequency,
                               Math.Max((int)(SamplingFrequency / CornerFrequency / 2), 7),
                               WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Generates a low pass filter with explicit control over size and relative frequency.
        /// </summary>
        /// <param name="freq">Relative frequency. (0..0.5)</param>
        /// <param name="size">Number of FIR taps.</param>
        public static FilterF LowPass(double freq, int size)
        {
            return new FilterF(FilterType.LowPass, freq, size, WindowTypes.Blackman, false);
        }

        /// <summary>
        /// Generates an arbitrary filter with explicit control over filter type, size,
        /// relative frequency and window type.
        /// </summary>
        /// <param name="type">Filter type.</param>
        /// <param name="window">Window type.</param>
        /// <param name="freq">Relative frequency. (0..0.5)</param>
        /// <param name="size">Number of FIR taps.</param>
        public static FilterF ArbitraryFilter(FilterType type,
            WindowTypes window,
            double freq,
            int size)
        {
            return new FilterF(type, freq, size, window, false);
        }

        /// <summary>
        /// Generates a standard high pass filter.
        /// </summary>
        /// <param name="CornerFrequency">Corner frequency.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterF HighPass(double CornerFrequency,
            double SamplingFrequency)
        {
            // High pass always uses 29 taps, whatever the corner frequency.
            return new FilterF(FilterType.HighPass, CornerFrequency / SamplingFrequency,
                               29, WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Generates a high pass filter with explicit control over size and relative frequency.
        /// </summary>
        /// <param name="freq">Relative frequency. (0..0.5)</param>
        /// <param name="size">Number of FIR taps.</param>
        public static FilterF HighPass(double freq, int size)
        {
            return new FilterF(FilterType.HighPass, freq, size, WindowTypes.Blackman, false);
        }

        /// <summary>
        /// Generates a band pass filter.
        /// </summary>
        /// <param name="band">Relative band. (0..0.5), (0..0.5)</param>
        /// <param name="size">Number of FIR taps.</param>
        public static FilterF BandPass(RangeD band, int size)
        {
            return new FilterF(FilterType.BandPass, band, size, WindowTypes.Blackman, false);
        }

        /// <summary>
        /// Generates a standard band pass filter.
        /// </summary>
        /// <param name="Band">Frequency band.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterF BandPass(RangeD Band, double SamplingFrequency)
        {
            RangeD relativeBand = new RangeD(Band.Low / SamplingFrequency, Band.High / SamplingFrequency);
            // Both band edges are divided by the sampling frequency, so the constructor's limits
            // apply to the relative band.
            return new FilterF(FilterType.BandPass, relativeBand, 28, WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Generates a band stop filter.
        /// </summary>
        /// <param name="band">Relative band. (0..0.5), (0..0.5)</param>
        /// <param name="size">Number of FIR taps.</param>
        public static FilterF BandStop(RangeD band, int size)
        {
            return new FilterF(FilterType.BandStop, band, size, WindowTypes.Blackman, false);
        }

        /// <summary>
        /// Generates a band stop filter.
        /// </summary>
        /// <param name="Band">Frequency band.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterF BandStop(RangeD Band, double SamplingFrequency)
        {
            RangeD relativeBand = new RangeD(Band.Low / SamplingFrequency, Band.High / SamplingFrequency);
            // Tap count is derived from the lower band edge, like the low pass; at least 7, and
            // odd, since an even count forces a zero at Nyquist.
            return new FilterF(FilterType.BandStop, relativeBand,
                               Math.Max((int)(SamplingFrequency / Band.Low / 2), 7) | 1,
                               WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Creates an arbitrary FIR filter from explicitly given parameters.
        /// This method should only be used when no higher order method is
        /// provided or would be applicable.
        /// </summary>
        /// <param name="type">Filter type.</param>
        /// <param name="rFreq">Relative frequency of the filter. (0 .. 0.5)</param>
        /// <param name="tapCount">Number of taps of the filter. (>= 3)</param>
        /// <param name="windowType">Window type.</param>
        /// <param name="normalise">Normalisation.</param>
        public FilterF(FilterType type, double rFreq, int tapCount,
            WindowTypes windowType, bool normalise)
        {
            // Relative frequency must lie strictly between 0 and 0.5, the Nyquist limit.
            if (rFreq <= 0)
                throw new ArgumentOutOfRangeException("rFreq", "has to be greater than 0");
            if (rFreq >= 0.5)
                throw new ArgumentOutOfRangeException("rFreq", "has to be smaller than 0.5");
            if (tapCount < 3)
                throw new ArgumentOutOfRangeException("tabCount", "has to be at least 3");

            this.tapCount = tapCount;
            this.windowType = Filter.ConvertWindowType(windowType);
            double[] h = new double[tapCount];
            // This constructor only builds low and high pass; band types need the RangeD
            // constructor.
            switch (type)
            {
                case FilterType.LowPass:
                    SimpleIoC.Current.Resolve<IFilters>().FIRGenLowpass(rFreq, h, this.windowType,
                        normalise);
                    break;

                case FilterType.HighPass:
                    SimpleIoC.Current.Resolve<IFilters>().FIRGenHighpass(rFreq, h, this.windowType,
                        normalise);
                    break;

                default:
                    throw new NotSupportedException("Filter type " + type + " is not supported");
            }

            // Coefficients are designed in double and narrowed to float only for the
            // single-precision state.
            float[] hf = new float[h.Length];
            for (int i = 0; i < hf.Length; i++)
                hf[i] = (float)h[i];
            pState = SimpleIoC.Current.Resolve<IFIR32State>();
            pState.Alloc(hf);
        }

        /// <summary>
        /// Creates an arbitrary FIR filter from explicitly given parameters.
        /// This method should only be used when no higher order method is
        /// provided or would be applicable.
        /// </summary>
        /// <param name="type">Filter type.</param>
        /// <param name="rRange">Relative frequency range of the filter. (0 .. 0.5)</param>
        /// <param name="tapCount">Number of taps of the filter. (>= 3)</param>
        /// <param name="windowType">Window type.</param>
        /// <param name="normalise">Normalisation.</param>
        public FilterF(FilterType type, RangeD rRange, int tapCount,
            WindowTypes windowType, bool normalise)
        {
            // Only Low's lower bound and High's upper bound are checked; the order of Low and High
            // is not.
            if (rRange.Low <= 0)
                throw new ArgumentOutOfRangeException("rRegion", "Low has to be greater than 0");
            if (rRange.High >= 0.5)
                throw new ArgumentOutOfRangeException("rRegion", "High has to be smaller than 0.5");
            if (tapCount < 3)
                throw new ArgumentOutOfRangeException("tabCount", "has to be at least 3");

            this.tapCount = tapCount;
            this.windowType = Filter.ConvertWindowType(windowType);
            double[] h = new double[tapCount];
            // This constructor only builds band pass and band stop; the other types need the
            // scalar constructor.
            switch (type)
            {
                case FilterType.BandPass:
                    SimpleIoC.Current.Resolve<IFilters>().FIRGenBandpass(rRange.Low, rRange.High,
                        h, this.windowType, normalise);
                    break;

                case FilterType.BandStop:
                    SimpleIoC.Current.Resolve<IFilters>().FIRGenBandstop(rRange.Low, rRange.High,
                        h, this.windowType, normalise);
                    break;

                default:
                    throw new NotSupportedException("Filter type " + type + " is not supported");
            }

            float[] hf = new float[h.Length];
            for (int i = 0; i < hf.Length; i++)
                hf[i] = (float)h[i];
            pState = SimpleIoC.Current.Resolve<IFIR32State>();
            pState.Alloc(hf);
        }

        /// <summary>
        /// Native state is released only when the finalizer runs; there is no explicit Dispose.
        /// </summary>
        ~FilterF()
        {
            if (pState != null)
                pState.Dispose();
        }

        /// <summary>
        /// Applies the filter to the given signal.
        /// </summary>
        /// <param name="signal">Signal to filter.</param>
        public SignalF Run(SignalF signal)
        {
            SignalF result = signal.CloneEmpty();
            result.Data = new float[signal.Data.Length];
            // The output has the same length as the input; the state's delay line carries over
            // between calls.
            pState.Run(signal.Data, result.Data);
            result.Invalidate();
            // Shifts the X origin back by half the tap count to compensate the FIR group delay;
            // integer division gives 14 samples for 28 taps.
            result.OffsetX -= tapCount / 2 * result.ScaleX;
            return result;
        }

        /// <summary>
        /// Clears the filter's delay line by setting all values to 0.
        /// </summary>
        public void ClearDelayLine()
        {
            ClearDelayLine(0);
        }

        /// <summary>
        /// Clears the filter's delay line by setting all values to the given value.
        /// </summary>
        /// <param name="value">Value to set in the delay line.</param>
        public void ClearDelayLine(float value)
        {
            // Fills a delay line of tapCount samples with the value; a non-zero value suits a
            // signal that starts at a constant level.
            float[] zero = new float[tapCount];
            ArrayTools.SetValue(zero, value);
            pState.SetDelayLine(zero);
        }
    }
}
