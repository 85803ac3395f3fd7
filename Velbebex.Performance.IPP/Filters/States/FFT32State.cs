using System;
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters.States
{
    /// <summary>
    /// Real FFT of 2^order samples. The forward transform is divided by N, so a sine of amplitude
    /// A shows A/2 in its bin, and the inverse undoes it without scaling.
    /// </summary>
    public unsafe class FFT32State : IFFT32State
    {
        private const int IPP_FFT_DIV_FWD_BY_N = 1;

        private IppsFFTSpec_R_32f* spec;
        private int length;

        public void Alloc(int order)
        {
            IppsFFTSpec_R_32f* s;
            IppStatus status = IppSignal.ippsFFTInitAlloc_R_32f(&s, order, IPP_FFT_DIV_FWD_BY_N,
                IppHintAlgorithm.ippAlgHintAccurate);
            IppException.Check(status, "FFT32State.Alloc(int order)");
            Dispose();
            spec = s;
            length = 1 << order;
        }

        /// <summary>
        /// Writes the N/2 + 1 values of the CCS spectrum into dst.
        /// </summary>
        public void Forward(float[] src, NorleFen.Performance.Ipp32fc[] dst)
        {
            IppException.CheckRange(src, 0, length);
            IppException.CheckRange(dst, 0, length / 2 + 1);
            IppStatus status;
            fixed (float* s = src)
            fixed (NorleFen.Performance.Ipp32fc* d = dst)
                status = IppSignal.ippsFFTFwd_RToCCS_32f(s, (float*)d, spec, null);
            IppException.Check(status, "FFT32State.Forward(float[] src, Ipp32fc[] dst)");
        }

        /// <summary>
        /// src is the address of a pinned CCS spectrum of N/2 + 1 complex values.
        /// </summary>
        public void Inverse(IntPtr src, float[] dst)
        {
            IppException.CheckRange(dst, 0, length);
            IppStatus status;
            fixed (float* d = dst)
                status = IppSignal.ippsFFTInv_CCSToR_32f((float*)src, d, spec, null);
            IppException.Check(status, "FFT32State.Inverse(IntPtr src, float[] dst)");
        }

        public void Dispose()
        {
            if (spec != null)
                IppSignal.ippsFFTFree_R_32f(spec);
            spec = null;
        }
    }
}
