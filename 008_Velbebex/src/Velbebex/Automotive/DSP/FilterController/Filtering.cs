using BrivaVik.Signals;
using BrivaVik.Filters;
using BrivaVik.Ranges;

namespace Velbebex.Automotive.DSP.FilterController
{
    public static class Filtering
    {
        /// <summary>
        /// Applies a Low Pass FIR filter.
        /// </summary>
        /// <param name="signal">The signal on which to apply the filter.</param>
        /// <param name="frequency">The cutoff frequency, in hertz.</param>
        /// <param name="size">The number of taps in the FIR filter.</param>
        /// <returns>The filtered signal.</returns>
        public static SignalF ApplyLowPassFilter(SignalF signal, float frequency, int size)
        {
            double fcHz = frequency * signal.ScaleX;
            if (fcHz <= 0)
                return signal;

            FilterF fir = FilterF.LowPass(fcHz, size);
            SignalF filtered = fir.Run(signal);

            return filtered;
        }

        /// <summary>
        /// Applies a Hight Pass FIR filter.
        /// </summary>
        /// <param name="signal">The signal on which to apply the filter.</param>
        /// <param name="frequency">The cutoff frequency, in hertz.</param>
        /// <param name="size">The number of taps in the FIR filter.</param>
        /// <returns>The filtered signal.</returns>
        public static SignalF ApplyHighPassFilter(SignalF signal, float frequency, int size)
        {
            double fcHz = frequency * signal.ScaleX;
            if (fcHz <= 0)
                return signal;

            FilterF fir = FilterF.HighPass(fcHz, size);
            SignalF filtered = fir.Run(signal);

            return filtered;
        }

        /// <summary>
        /// Applies a Band Reject FIR filter.
        /// </summary>
        /// <param name="signal">The signal on which to apply the filter.</param>
        /// <param name="f1">The low cutoff frequency, in hertz.</param>
        /// <param name="f2">The high cutoff frequency, in hertz.</param>
        /// <param name="size">The number of taps in the FIR filter.</param>
        /// <returns>The filtered signal.</returns>
        public static SignalF ApplyBandRejectFilter(SignalF signal, float f1, float f2, int size)
        {
            double fcHz1 = f1 * signal.ScaleX;
            double fcHz2 = f2 * signal.ScaleX;
            // If either edge is zero or negative, the input is returned unfiltered.
            if (fcHz1 <= 0 || fcHz2 <= 0)
                return signal;

            // f1 and f2 become the low and high edges in the order given.
            RangeD wanted = new RangeD(fcHz1, fcHz2);

            FilterF fir = FilterF.BandStop(wanted, size);
            SignalF filtered = fir.Run(signal);

            return filtered;
        }

        /// <summary>
        /// Applies a Band Pass FIR filter.
        /// </summary>
        /// <param name="signal">The signal on which to apply the filter.</param>
        /// <param name="f1">The low cutoff frequency, in hertz.</param>
        /// <param name="f2">The high cutoff frequency, in hertz.</param>
        /// <param name="size">The number of taps in the FIR filter.</param>
        /// <returns>The filtered signal.</returns>
        public static SignalF ApplyBandPassFilter(SignalF signal, float f1, float f2, int size)
        {
            double fcHz1 = f1 * signal.ScaleX;
            double fcHz2 = f2 * signal.ScaleX;
            if (fcHz1 <= 0 || fcHz2 <= 0)
                return signal;

            RangeD wanted = new RangeD(fcHz1, fcHz2);

            FilterF fir = FilterF.BandPass(wanted, size);
            SignalF filtered = fir.Run(signal);

            return filtered;
        }
    }
}
