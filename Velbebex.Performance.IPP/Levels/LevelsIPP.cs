/*
 * Finds minima, maxima and their position, counts sign changes, takes element-wise maxima and
 * downsamples float or short arrays through IPP. Overloads without a range pass the whole array to
 * the ranged version, and every ranged method checks start and len against the array before
 * pinning it and reading from src + start.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Levels
{
    public class LevelsIPP : ILevels
    {
        public void MinMax(float[] src, out float min, out float max)
        {
            MinMax(0, src.Length, src, out min, out max);
        }

        public unsafe void MinMax(short[] src, out short min, out short max)
        {
            IppStatus status;
            short mn, mx;
            // This overload has no range check and reads the whole array.
            fixed (short* s = src)
                status = IppSignal.ippsMinMax_16s(s, src.Length, &mn, &mx);
            IppException.Check(status, "LevelsIPP.MinMax(short[] src, out short min, out short max)");
            min = mn;
            max = mx;
        }

        public unsafe void MinMax(int start, int len, float[] src, out float min, out float max)
        {
            IppException.CheckRange(src, start, len);
            IppStatus status;
            float mn, mx;
            fixed (float* s = src)
                status = IppSignal.ippsMinMax_32f(s + start, len, &mn, &mx);
            IppException.Check(status, "LevelsIPP.MinMax(int start, int len, float[] src, out float min, out float max)");
            min = mn;
            max = mx;
        }

        /// <summary>
        /// The incoming min and max are ignored and overwritten on success; ref only lets the
        /// caller reuse its variables.
        /// </summary>
        public unsafe void MinMax(int start, int len, short[] src, ref short min, ref short max)
        {
            IppException.CheckRange(src, start, len);
            IppStatus status;
            short mn, mx;
            fixed (short* s = src)
                status = IppSignal.ippsMinMax_16s(s + start, len, &mn, &mx);
            IppException.Check(status, "LevelsIPP.MinMax(int start, int len, short[] src, ref short min, ref short max)");
            min = mn;
            max = mx;
        }

        public float Max(float[] src)
        {
            return Max(0, src.Length, src);
        }

        public unsafe float Max(int start, int len, float[] src)
        {
            IppException.CheckRange(src, start, len);
            IppStatus status;
            float mx;
            fixed (float* s = src)
                status = IppSignal.ippsMax_32f(s + start, len, &mx);
            IppException.Check(status, "LevelsIPP.Max(int start, int len, float[] src)");
            return mx;
        }

        public unsafe int MaxIndex(int start, int len, float[] src, out float max)
        {
            IppException.CheckRange(src, start, len);
            IppStatus status;
            float mx;
            int index;
            fixed (float* s = src)
                status = IppSignal.ippsMaxIndx_32f(s + start, len, &mx, &index);
            IppException.Check(status, "LevelsIPP.MaxIndex(int start, int len, float[] src, out float max)");
            max = mx;
            // IPP gives the index inside the slice, so start is added to make it an array index.
            // Example: start 10 with the maximum at index 2 of the slice returns 12.
            return start + index;
        }

        /// <summary>
        /// The library table has no element-wise maximum, so this one is computed here.
        /// </summary>
        public void MaxEvery(float[] src, float[] srcDst)
        {
            // Only the shorter length is compared; later elements of srcDst stay as they are. A
            // NaN in src never replaces a value, since the comparison is false.
            int len = System.Math.Min(src.Length, srcDst.Length);
            for (int i = 0; i < len; i++)
                if (src[i] > srcDst[i])
                    srcDst[i] = src[i];
        }

        public unsafe void ZeroCrossingIppZCR(float[] src, int len, out float count)
        {
            // Only the first len values are examined.
            IppException.CheckRange(src, 0, len);
            IppStatus status;
            float result;
            fixed (float* s = src)
                status = IppSignal.ippsSignChangeRate_Count0_32f(s, len, &result);
            IppException.Check(status, "LevelsIPP.ZeroCrossingIppZCR(float[] src, int len, out float count)");
            count = result;
        }

        public unsafe float[] DownSample(float[] src, int factor)
        {
            // The output length rounds up: 10 samples with factor 3 give (10 + 2) / 3 = 4 values,
            // taken from indices 0, 3, 6 and 9 since the phase starts at 0. A factor of 0 or less
            // gives an empty array.
            float[] dst = new float[factor > 0 ? (src.Length + factor - 1) / factor : 0];
            IppStatus status;
            int dstLen = 0, phase = 0;
            fixed (float* s = src, d = dst)
                status = IppSignal.ippsSampleDown_32f(s, src.Length, d, &dstLen, factor, &phase);
            IppException.Check(status, "LevelsIPP.DownSample(float[] src, int factor)");
            return dst;
        }
    }
}
