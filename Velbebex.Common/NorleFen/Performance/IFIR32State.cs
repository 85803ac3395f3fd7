using System;

namespace NorleFen.Performance
{
    /// <summary>
    /// Single-precision form of IFIR64State.
    /// </summary>
    public interface IFIR32State : IDisposable
    {
        void Alloc(float[] taps);

        void Run(float[] src, float[] dst);

        void SetDelayLine(float[] delayLine);
    }
}
