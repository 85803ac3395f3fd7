using System;

namespace Velbebex.Automotive.DSP.Resample
{
    public class LinearResample
    {
        /// <summary>
        /// Takes a section of data and resample it with linear interpolation to fill exactly size.
        /// </summary>
        /// <param name="signal">The data to resample</param>
        /// <param name="size">The wanted size</param>
        public static float[] Resample(float[] signal, int size)
        {
            // Resample that "cellule"
            float[] resample = new float[size];

            float resampleFactor = (float)size / (float)signal.Length;
            for (int i = 0; i < size - 1; i++) // -1 so last sample is copied unchanged later on
            {
                float mu = i / resampleFactor - (float)Math.Floor(i / resampleFactor);
                int pt1 = (int)Math.Floor(i / resampleFactor);
                int pt2 = pt1 + 1;

                // When upsampling, the last positions can map to pt2 == signal.Length. Those
                // positions are skipped and stay 0 until the edge copies.
                if (pt1 < signal.Length && pt2 < signal.Length)
                {
                    resample[i] = InterpolatePoint(signal[pt1], signal[pt1 + 1], mu);
                }
            }
            // Both ends repeat their neighbour, so the first and last input samples are not kept
            // as they are.
            resample[resample.Length - 1] = resample[resample.Length - 2];
            resample[0] = resample[1];

            return resample;
        }

        /// <summary>
        /// Linearly interpolate between points y1 and y2
        /// </summary>
        /// <param name="y1">a point</param>
        /// <param name="y2">another point</param>
        /// <param name="mu">value from 0 to 1 to look up along the line</param>
        /// <returns>The interpolation</returns>
        public static double InterpolatePoint(double y1, double y2, double mu)
        {
            return y1 * (1 - mu) + y2 * mu;
        }

        /// <summary>
        /// Linearly interpolate between points y1 and y2
        /// </summary>
        /// <param name="y1">a point</param>
        /// <param name="y2">another point</param>
        /// <param name="mu">value from 0 to 1 to look up along the line</param>
        public static float InterpolatePoint(float y1, float y2, float mu)
        {
            return y1 * (1 - mu) + y2 * mu;
        }
    }
}
