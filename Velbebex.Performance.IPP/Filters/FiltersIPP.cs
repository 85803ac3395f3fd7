/*
 * Wraps IPP signal routines for biased convolution and FIR tap design. Each method pins its
 * managed arrays with fixed so the native call sees stable addresses, makes the call, and passes
 * the returned status to IppException.Check; the tap generators write into the caller's array
 * instead of returning a new one.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters
{
    public class FiltersIPP : IFilters
    {
        /// <summary>
        /// Returns src1.Length values of the linear convolution of src1 and src2, starting bias
        /// values into it.
        /// </summary>
        public unsafe float[] ConvBiased(float[] src1, float[] src2, int bias)
        {
            // The output always has src1.Length values, whatever the lengths of src2 and bias.
            // Example: src1 of 4 and src2 of 3 give a full convolution of 6 values; bias 1 returns
            // values 1 to 4 of it.
            float[] dst = new float[src1.Length];
            IppStatus status;
            fixed (float* s1 = src1, s2 = src2, d = dst)
                status = IppSignal.ippsConvBiased_32f(s1, src1.Length, s2, src2.Length, d, dst.Length, bias);
            IppException.Check(status, "FiltersIPP.ConvBiased(float[] src1, float[] src2, int bias)");
            return dst;
        }

        /// <summary>
        /// Overwrites every element of taps, so the array length sets how many taps are designed;
        /// rFreq and the window are passed on unchanged.
        /// </summary>
        public unsafe void FIRGenLowpass(double rFreq, double[] taps, WindowType windowType, bool normalise)
        {
            IppStatus status;
            fixed (double* t = taps)
                status = IppSignal.ippsFIRGenLowpass_64f(rFreq, t, taps.Length, ToIpp(windowType), ToIpp(normalise));
            IppException.Check(status, "FiltersIPP.FIRGenLowpass(double rFreq, double[] taps, WindowType windowType, bool normalise)");
        }

        public unsafe void FIRGenHighpass(double rFreq, double[] taps, WindowType windowType, bool normalise)
        {
            IppStatus status;
            fixed (double* t = taps)
                status = IppSignal.ippsFIRGenHighpass_64f(rFreq, t, taps.Length, ToIpp(windowType), ToIpp(normalise));
            IppException.Check(status, "FiltersIPP.FIRGenHighpass(double rFreq, double[] taps, WindowType windowType, bool normalise)");
        }

        /// <summary>
        /// Takes a lower and an upper frequency and passes the band between them; FIRGenBandstop
        /// below uses the same pair to reject that band.
        /// </summary>
        public unsafe void FIRGenBandpass(double rLowFreq, double rHighFreq, double[] taps, WindowType windowType, bool normalise)
        {
            IppStatus status;
            fixed (double* t = taps)
                status = IppSignal.ippsFIRGenBandpass_64f(rLowFreq, rHighFreq, t, taps.Length, ToIpp(windowType), ToIpp(normalise));
            IppException.Check(status, "FiltersIPP.FIRGenBandpass(double rLowFreq, double rHighFreq, double[] taps, WindowType windowType, bool normalise)");
        }

        public unsafe void FIRGenBandstop(double rLowFreq, double rHighFreq, double[] taps, WindowType windowType, bool normalise)
        {
            IppStatus status;
            fixed (double* t = taps)
                status = IppSignal.ippsFIRGenBandstop_64f(rLowFreq, rHighFreq, t, taps.Length, ToIpp(windowType), ToIpp(normalise));
            IppException.Check(status, "FiltersIPP.FIRGenBandstop(double rLowFreq, double rHighFreq, double[] taps, WindowType windowType, bool normalise)");
        }

        /// <summary>
        /// Bartlett, Blackman, Hamming and Hann map one to one; any other WindowType value falls
        /// back to the rectangular window, which leaves the taps unweighted.
        /// </summary>
        private static IppWinType ToIpp(WindowType windowType)
        {
            switch (windowType)
            {
                case WindowType.Bartlett:
                    return IppWinType.ippWinBartlett;
                case WindowType.Blackman:
                    return IppWinType.ippWinBlackman;
                case WindowType.Hamming:
                    return IppWinType.ippWinHamming;
                case WindowType.Hann:
                    return IppWinType.ippWinHann;
                default:
                    return IppWinType.ippWinRect;
            }
        }

        private static IppBool ToIpp(bool value)
        {
            return value ? IppBool.ippTrue : IppBool.ippFalse;
        }
    }
}
