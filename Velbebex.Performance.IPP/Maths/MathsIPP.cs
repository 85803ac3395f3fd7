/*
 * Serves the full maths interface by forwarding array and constant operations to one private
 * instance of each, and computes the logarithm, mean, standard deviation and complex magnitude
 * itself through IPP. The ranged methods check start and len first, pin the arrays and read from
 * src + start, so their results describe only that slice.
 */
using System;
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Maths
{
    /// <summary>
    /// The general maths service. Array and constant arithmetic go to the same code as
    /// MathsArrayIPP and MathsConstantIPP; callers reach the complex members by casting to
    /// IMathsComplex.
    /// </summary>
    public class MathsIPP : IMaths, IMathsComplex
    {
        /// <summary>
        /// Created once with this object and reused by every forwarding member below.
        /// </summary>
        private readonly MathsArrayIPP array = new MathsArrayIPP();
        private readonly MathsConstantIPP constant = new MathsConstantIPP();

        public void Add(float[] src, float[] srcDst) => array.Add(src, srcDst);

        public void Multiply(float[] src, float[] srcDst, int len) => array.Multiply(src, srcDst, len);

        public void Square(int start, int len, float[] srcDst) => array.Square(start, len, srcDst);

        public void SquareRoot(float[] src, out float[] dst) => array.SquareRoot(src, out dst);

        public void Abs(float[] src, out float[] dst) => array.Abs(src, out dst);

        public void DivideByConstant(float[] srcDst, float value) => constant.DivideByConstant(srcDst, value);

        public void MultiplyConstant(float[] srcDst, float value) => constant.MultiplyConstant(srcDst, value);

        public void SubtractConstant(int start, int len, float[] srcDst, float value) =>
            constant.SubtractConstant(start, len, srcDst, value);

        /// <summary>
        /// Zero input gives -infinity with a warning status, which is accepted; only errors
        /// (negative status) throw.
        /// </summary>
        public unsafe void Log10(float[] srcDst)
        {
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsLog10_32f_A21(d, d, srcDst.Length);
            if (status < 0)
                throw new IppException(status, "MathsIPP.Log10(float[] srcDst)");
        }

        public unsafe float Mean(int start, int len, float[] src)
        {
            IppException.CheckRange(src, start, len);
            IppStatus status;
            float mean;
            fixed (float* s = src)
                status = IppSignal.ippsMean_32f(s + start, len, &mean, IppHintAlgorithm.ippAlgHintAccurate);
            IppException.Check(status, "MathsIPP.Mean(int start, int len, float[] src)");
            return mean;
        }

        public float StandardDeviation(float[] src)
        {
            // The whole-array form picks the fast hint, so its result can differ slightly from the
            // ranged form called with accurate set.
            return StandardDeviation(0, src.Length, src, false);
        }

        public unsafe float StandardDeviation(int start, int len, float[] src, bool accurate)
        {
            IppException.CheckRange(src, start, len);
            IppStatus status;
            float stdDev;
            fixed (float* s = src)
                status = IppSignal.ippsStdDev_32f(s + start, len, &stdDev,
                    accurate ? IppHintAlgorithm.ippAlgHintAccurate : IppHintAlgorithm.ippAlgHintFast);
            IppException.Check(status, "MathsIPP.StandardDeviation(int start, int len, float[] src, bool accurate)");
            return stdDev;
        }

        public unsafe void Magnitude(NorleFen.Performance.Ipp64fc[] src, double[] dst, int len)
        {
            IppException.CheckRange(src, 0, len);
            IppException.CheckRange(dst, 0, len);
            IppStatus status;
            fixed (NorleFen.Performance.Ipp64fc* s = src)
            fixed (double* d = dst)
                status = IppSignal.ippsMagnitude_64fc((IntelIpp.Ipp64fc*)s, d, len);
            IppException.Check(status, "MathsIPP.Magnitude(Ipp64fc[] src, double[] dst, int len)");
        }

        public unsafe void Magnitude(NorleFen.Performance.Ipp32fc[] src, float[] dst, int len)
        {
            // Both arrays must hold at least len values; only the first len are used.
            IppException.CheckRange(src, 0, len);
            IppException.CheckRange(dst, 0, len);
            IppStatus status;
            fixed (NorleFen.Performance.Ipp32fc* s = src)
            fixed (float* d = dst)
                status = IppSignal.ippsMagnitude_32fc((IntelIpp.Ipp32fc*)s, d, len);
            IppException.Check(status, "MathsIPP.Magnitude(Ipp32fc[] src, float[] dst, int len)");
        }
    }
}
