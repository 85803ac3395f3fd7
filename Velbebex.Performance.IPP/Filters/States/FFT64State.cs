using System;
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters.States
{
    /// <summary>
    /// Real FFT of 2^order samples. The forward transform is divided by N, so a sine of amplitude
    /// A shows A/2 in its bin, and the inverse undoes it without scaling.
    /// </summary>
    public unsafe class FFT64State : IFFT64State
    {
        private const int IPP_FFT_DIV_FWD_BY_N = 1;

        private IppsFFTSpec_R_64f* spec;
        private int length;

        public void Alloc(int order)
        {
            IppsFFTSpec_R_64f* s;
            IppStatus status = IppSignal.ippsFFTInitAlloc_R_64f(&s, order, IPP_FFT_DIV_FWD_BY_N,
                IppHintAlgorithm.ippAlgHintAccurate);
            IppException.Check(status, "FFT64State.Alloc(int order)");
            Dispose();
            spec = s;
            length = 1 << order;
        }

        /// <summary>
        /// Writes the N/2 + 1 values of the CCS spectrum into dst.
        /// </summary>
        public void Forward(double[] src, NorleFen.Performance.Ipp64fc[] dst)
        {
            IppException.CheckRange(src, 0, length);
            IppException.CheckRange(dst, 0, length / 2 + 1);
            IppStatus status;
            fixed (double* s = src)
            fixed (NorleFen.Performance.Ipp64fc* d = dst)
                status = IppSignal.ippsFFTFwd_RToCCS_64f(s, (double*)d, spec, null);
            IppException.Check(status, "FFT64State.Forward(double[] src, Ipp64fc[] dst)");
        }

        /// <summary>
        /// src is the address of a pinned CCS spectrum of N/2 + 1 complex values.
        /// </summary>
        public void Inverse(IntPtr src, double[] dst)
        {
            IppException.CheckRange(dst, 0, length);
            IppStatus status;
            fixed (double* d = dst)
                status = IppSignal.ippsFFTInv_CCSToR_64f((double*)src, d, spec, null);
            IppException.Check(status, "FFT64State.Inverse(IntPtr src, double[] dst)");
        }

        public void Dispose()
        {
            if (spec != null)
                IppSignal.ippsFFTFree_R_64f(spec);
            spec = null;
        }
    }
}
