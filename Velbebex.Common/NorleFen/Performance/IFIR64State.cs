using System;

namespace NorleFen.Performance
{
    /// <summary>
    /// A FIR filter with its taps and a delay line that carries over between runs.
    /// </summary>
    public interface IFIR64State : IDisposable
    {
        void Alloc(double[] taps);

        /// <summary>Filters src into dst (src.Length samples).</summary>
        void Run(double[] src, double[] dst);

        void SetDelayLine(double[] delayLine);
    }
}
