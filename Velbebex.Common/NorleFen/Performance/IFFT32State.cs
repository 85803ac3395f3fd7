using System;

namespace NorleFen.Performance
{
    /// <summary>
    /// Single-precision form of IFFT64State.
    /// </summary>
    public interface IFFT32State : IDisposable
    {
        void Alloc(int order);

        void Forward(float[] src, Ipp32fc[] dst);

        void Inverse(IntPtr src, float[] dst);
    }
}
