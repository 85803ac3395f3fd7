/*
 * Integrates a float signal over an X range as a rectangle sum of samples multiplied by the X
 * step.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace Converters
{
    internal class RangeIntegrator
    {
        private double Integrate(SignalF signal, RangeD range)
        {
            if (!signal.RangeX.Includes(range))
            {
                throw new System.ArgumentOutOfRangeException("Integration interval out of range.", "scaleAndOffset");
            }
            // Raw samples are summed, so the Y scale must be 1 and the Y offset 0.
            if (signal.ScaleY != 1.0)
            {
                throw new System.InvalidOperationException("Signal scaling in Y axis is not equal to 1, please use method that ignores scale and offset.");
            }
            if (signal.OffsetY != 0.0)
            {
                throw new System.InvalidOperationException("Signal has an offset in Y axis. Please use method that ignores scale and offset.");
            }
            // Sums samples from index k up to but not including h; with ScaleX 0.5, k 2 and h 5,
            // the result is (data[2]+data[3]+data[4]) × 0.5.
            int k = signal.ConvertX(range.Low);
            int h = signal.ConvertX(range.High);
            double l = 0.0;
            for (int i = k; i < h; ++i)
            {
                l += signal.Data[i];
            }
            return l * signal.ScaleX;
        }
    }
}
