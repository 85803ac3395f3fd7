using System;

namespace NorleFen.Performance
{
    /// <summary>
    /// A real FFT of fixed length 2^order. The spectrum is in CCS layout: N/2 + 1 complex values
    /// from DC to Nyquist.
    /// </summary>
    public interface IFFT64State : IDisposable
    {
        void Alloc(int order);

        /// <summary>Transforms 2^order samples of src into dst (at least N/2 + 1 values).</summary>
        void Forward(double[] src, Ipp64fc[] dst);

        /// <summary>Transforms the CCS spectrum at the pinned address src back into dst.</summary>
        void Inverse(IntPtr src, double[] dst);
    }
}
