using System;

namespace NorleFen.Performance
{
    /// <summary>
    /// A FIR filter with double-precision taps over single-precision samples.
    /// </summary>
    public interface IFIR6432State : IDisposable
    {
        void Alloc(double[] taps);

        void Run(float[] src, float[] dst);

        void SetDelayLine(float[] delayLine);
    }
}
