using NorleFen.Performance;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;

namespace Velbebex.Automotive.DSP
{
    public static class StatsClass
    {
        /// <summary>
        /// Finds the Medium value of an array of floats.
        /// </summary>
        /// <param name="data">array of floats to be calculated.</param>
        /// <returns>The medium value of an array of floats</returns>
        public static float CalculateMediumValue(float[] data)
        {
            int n = data.Length;
            for (int i = 0; i < n; i++)
            {
                int min = i;
                float temp = data[i];
                for (int j = i + 1; j < n; j++)
                {
                    if (data[j] < temp)
                    {
                        min = j;
                        temp = data[j];
                    }
                }
                // Swap data[i] with data[min]
                float swap = data[i];
                data[i] = data[min];
                data[min] = swap;
            }
            return data[n / 2];
        }

        /// <summary>
        /// end is exclusive, and the count passed on is end - start. For example, start 10 and end
        /// 20 covers 10 samples.
        /// </summary>
        public static float CalculateSD(float[] data, int start, int end)
        {
            return Velbebex.SimpleIoC.Current.Resolve<IMaths>().StandardDeviation(start, end - start, data, true);
        }

        public static float CalculateMean(float[] data, int start, int end)
        {
            return Velbebex.SimpleIoC.Current.Resolve<IMaths>().Mean(start, end - start, data);
        }

        /// <summary>
        /// Computes the absolute of every data point.
        /// </summary>
        /// <param name="values">The data values.</param>
        /// <returns>A new array containing the absolute values.</returns>
        public static float[] AbsData(float[] values)
        {
            // The copy is overwritten in the loop, so only its length matters. The input array is
            // never changed.
            float[] copy = new float[values.Length];
            Array.Copy(values, copy, values.Length);

            for (int i = 0; i < copy.Length; i++)
            {
                copy[i] = Math.Abs(values[i]);
            }
            return copy;
        }

        /// <summary>
        /// Returns the Min and Max of an array   
        /// </summary>
        /// <param name="data">array of floats to be calculated</param>
        /// <param name="start">The first point in the array to be calculated</param>
        /// <returns>The RangeD containing the min and max of the landscape, in that order.</returns>
        public static RangeD MinMax(float[] data, int start)
        {
            float max, min;
            Velbebex.SimpleIoC.Current.Resolve<ILevels>().MinMax(start, data.Length - start, data, out min, out max);
            return new RangeD(min, max);
        }

        /// <summary>
        /// Returns the maximum value in an array of single-precision floating point numbers   
        /// </summary>
        /// <param name="data">array of floats to be calculated</param>
        /// <param name="max">the maximum value in the specified array, [data]</param>
        public static void Max(float[] data, out float max)
        {
            max = Velbebex.SimpleIoC.Current.Resolve<ILevels>().Max(data);
        }

        /// <summary>
        /// Finds both the minimum and maximum value in an array of floats, starting from a specific point
        /// </summary>
        /// <param name="data">The data to find the maximum and minimum values withion</param>
        /// <param name="min">The minimum value</param>
        /// <param name="max">The maximum value</param>
        /// <param name="start">The point from which to start the calculation, where start = 0 is equal to the entire array</param>
        public static void MinMax(float[] data, out float min, out float max, int start)
        {
            Velbebex.SimpleIoC.Current.Resolve<ILevels>().MinMax(start, data.Length - start, data, out min, out max);
        }

        /// <summary>
        /// Finds both the minimum and maximum value in an array of floats, between a specified start and end point
        /// </summary>
        /// <param name="data">The data to find the maximum and minimum values within</param>
        /// <param name="min">The minimum value</param>
        /// <param name="max">The maximum value</param>
        /// <param name="start">The point from which to start the calculation</param>
        /// <param name="end">The point from which to start and end the calculation</param>
        public static void MinMax(float[] data, out float min, out float max, int start, int end)
        {
            // Like the other overloads, the count argument passed on is end - start.
            Velbebex.SimpleIoC.Current.Resolve<ILevels>().MinMax(start, end - start, data, out min, out max);
        }

        /// <summary>
        /// Subtracts value from input data[]   
        /// </summary>
        /// <param name="data">array of floats to be calculated.</param>
        /// <param name="value">a float value to be subtracted from the input array, [data]</param>   
        /// <param name="start">The point from which to start the calculation</param>
        /// <param name="end">The point from which to start and end the calculation</param> 
        public static void SubtractConstant(float[] data, float value, int start, int end)
        {
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().SubtractConstant(start, end - start, data, value);
        }

        /// <summary>
        /// Sets 6 values with the result of calculation from a float array   
        /// </summary>
        /// <param name="data">array of floats to be calculated</param>
        /// <param name="average">average value to be calculated</param>
        /// <param name="standardDeviation">standard deviation value to be calculated</param>
        /// <param name="averageDeviation">average deviation value to be calculated</param>
        /// <param name="variance">variance value to be calculated</param>
        /// <param name="skew">skew value to be calculated</param>
        /// <param name="curt">kurtosis value to be calculated</param>
        public static void CalculateDistributions(float[] data,
            out float average, out float standardDeviation, out float averageDeviation,
            out float variance, out float skew, out float curt)
        {
            // Covers the whole array, so it needs at least 2 elements.
            CalculateDistributions(data, out average, out standardDeviation, out averageDeviation, out variance, out skew, out curt, 0, data.Length);
        }

        /// <summary>
        /// Sets 6 values with the result of calculation from a float array, between a specified start and end point
        /// </summary>
        /// <param name="data">array of floats to be calculated</param>
        /// <param name="average">average value to be calculated</param>
        /// <param name="standardDeviation">standard deviation value to be calculated</param>
        /// <param name="averageDeviation">average deviation value to be calculated</param>
        /// <param name="variance">variance value to be calculated</param>
        /// <param name="skew">skew value to be calculated</param>
        /// <param name="curt">kurtosis value to be calculated</param>
        /// <param name="start">The point from which to start the calculation</param>
        /// <param name="end">The point from which to start and end the calculation</param> 
        public static void CalculateDistributions(float[] data, out float average, out float standardDeviation, out float averageDeviation, out float variance, out float skew, out float curt, int start, int end)
        {
            var n = end - start;
            if (n <= 1)
            {
                throw new Exception("n must be at least 2 in moment");
            }
            var av = 0.0f;
            var sd = 0.0f;
            var vr = 0.0f;
            var temp = 0.0f;
            skew = curt = 0;

            var mean = CalculateMean(data, start, end);
            for (var j = 0; j < n; j++)
            {
                float s;
                // Each pass builds the powers s², s³ and s⁴ in temp, one after another. The order
                // of these assignments matters.
                av += Math.Abs(s = data[start + j] - mean);
                vr += temp = s * s;
                skew += (temp = temp * s);
                curt += (temp = temp * s);
            }
            av /= n;
            vr /= (n - 1);
            sd = (float)(Math.Sqrt(vr));
            if (vr > 0.0F)
            {
                // Skew is the sum of s³ divided by n·σ³, since vr·sd = σ³.
                skew /= (n * vr * sd);
                curt = (float)(curt / (n * vr * vr) - 3.0);
            }
            else
            {
                throw new Exception("No shew/kurtosis when variance = 0");
            }

            average = mean;
            standardDeviation = sd;
            averageDeviation = av;
            variance = vr;
        }
    }
}
