/*
 * Blends two samples with a half-cosine weight: subIndex 0 gives low, 1 gives high, 0.5 their
 * mean; an infinite high at weight 0 yields 0.
 */
using System;

namespace Velbebex.Automotive.DSP.Resample
{
    public static class CosineResample
    {
        public static float InterpolatePoint(float low, float high, float subIndex)
        {
            float mu2 = (1 - (float)Math.Cos(subIndex * System.Math.PI)) / 2;
            if (mu2 == 0 && Double.IsInfinity(high))
            {
                return 0;
            }

            return (low * (1 - mu2) + high * mu2);
        }
    }
}
