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
                // positions use the last input sample as their second point.
                if (pt1 < signal.Length)
                {
                    resample[i] = InterpolatePoint(signal[pt1], signal[Math.Min(pt2, signal.Length - 1)], mu);
                }
            }
            // Both ends take the first and last input samples, so they are kept
            // as they are.
            resample[resample.Length - 1] = signal[signal.Length - 1];
            resample[0] = signal[0];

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
