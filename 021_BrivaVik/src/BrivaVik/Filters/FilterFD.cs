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
    /// Internally it uses double precision coefficients to filter
    /// single precision data.
    /// </summary>
    public class FilterFD
    {
        /// <summary>
        /// Native state with double coefficients and float data; it is released only in the
        /// finalizer.
        /// </summary>
        protected IFIR6432State _pSpec;

        protected int tapCount;
        protected WindowType windowType;

        /// <summary>
        /// Generates a standard low pass filter.
        /// </summary>
        /// <param name="CornerFrequency">Corner frequency.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterFD LowPass(double CornerFrequency,
            double SamplingFrequency)
        {
            // Tap count is half the ratio of sampling to corner frequency, at least 7; 1000 Hz and
            // 50 Hz give 10.
            return new FilterFD(FilterType.LowPass, CornerFrequency / SamplingFrequency,
                               Math.Max((int)(SamplingFrequency / CornerFrequency / 2), 7),
                               WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Generates a standard high pass filter.
        /// </summary>
        /// <param name="CornerFrequency">Corner frequency.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterFD HighPass(double CornerFrequency,
            double SamplingFrequency)
        {
            return new FilterFD(FilterType.HighPass, CornerFrequency / SamplingFrequency,
                               29, WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Generates a standard band pass filter.
        /// </summary>
        /// <param name="Band">Frequency band.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterFD BandPass(RangeD Band, double SamplingFrequency)
        {
            RangeD relativeBand = new RangeD(Band.Low / SamplingFrequency, Band.High / SamplingFrequency);
            return new FilterFD(FilterType.BandPass, relativeBand, 28, WindowTypes.Blackman, true);
        }

        /// <summary>
        /// Generates a band stop filter.
        /// </summary>
        /// <param name="Band">Frequency band.</param>
        /// <param name="SamplingFrequency">Sampling frequency.</param>
        public static FilterFD BandStop(RangeD Band, double SamplingFrequency)
        {
            RangeD relativeBand = new RangeD(Band.Low / SamplingFrequency, Band.High / SamplingFrequency);
            // Unlike FilterF, band stop here uses a fixed 29 taps.
            return new FilterFD(FilterType.BandStop, relativeBand,
                               29,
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
        public FilterFD(FilterType type, double rFreq, int tapCount,
            WindowTypes windowType, bool normalise)
        {
            // Relative frequency must lie strictly between 0 and 0.5.
            if (rFreq <= 0)
                throw new ArgumentOutOfRangeException("rFreq", "has to be greater than 0");
            if (rFreq >= 0.5)
                throw new ArgumentOutOfRangeException("rFreq", "has to be smaller than 0.5");
            if (tapCount < 3)
                throw new ArgumentOutOfRangeException("tabCount", "has to be at least 3");

            this.tapCount = tapCount;
            this.windowType = Filter.ConvertWindowType(windowType);
            double[] h = new double[tapCount];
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

            // Coefficients stay in double, so no narrowing is needed before Alloc.
            _pSpec = SimpleIoC.Current.Resolve<IFIR6432State>();
            _pSpec.Alloc(h);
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
        public FilterFD(FilterType type, RangeD rRange, int tapCount,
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

           _pSpec = SimpleIoC.Current.Resolve<IFIR6432State>();
           _pSpec.Alloc(h);
        }

        ~FilterFD()
        {
            if (_pSpec != null)
                _pSpec.Dispose();
        }

        /// <summary>
        /// Applies the filter to the given signal.
        /// </summary>
        /// <param name="signal">Signal to filter.</param>
        public SignalF Run(SignalF signal)
        {
            SignalF result = signal.CloneEmpty();
            result.Data = new float[signal.Data.Length];
            _pSpec.Run(signal.Data, result.Data);
            result.Invalidate();
            // Half the tap count, in X units, compensates the filter's group delay.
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
            // The delay line holds float samples even though the coefficients are double.
            float[] zero = new float[tapCount];
            ArrayTools.SetValue(zero, value);
            _pSpec.SetDelayLine(zero);
        }
    }
}
