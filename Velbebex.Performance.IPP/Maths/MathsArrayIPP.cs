/*
 * Element-wise float arithmetic over IPP: in-place add, multiply and square, plus square root and
 * absolute value, which return new arrays and leave src untouched.
 */
using System;
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Maths
{
    public class MathsArrayIPP : IMathsArray
    {
        public unsafe void Add(float[] src, float[] srcDst)
        {
            IppStatus status;
            fixed (float* s = src, d = srcDst)
                status = IppSignal.ippsAdd_32f_I(s, d, Math.Min(src.Length, srcDst.Length));
            IppException.Check(status, "MathsArrayIPP.Add(float[] src, float[] srcDst)");
        }

        public unsafe void Multiply(float[] src, float[] srcDst, int len)
        {
            // Both arrays must hold at least len values.
            IppException.CheckRange(src, 0, len);
            IppException.CheckRange(srcDst, 0, len);
            IppStatus status;
            fixed (float* s = src, d = srcDst)
                status = IppSignal.ippsMul_32f_I(s, d, len);
            IppException.Check(status, "MathsArrayIPP.Multiply(float[] src, float[] srcDst, int len)");
        }

        public unsafe void Square(int start, int len, float[] srcDst)
        {
            IppException.CheckRange(srcDst, start, len);
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsMul_32f_I(d + start, d + start, len);
            IppException.Check(status, "MathsArrayIPP.Square(int start, int len, float[] srcDst)");
        }

        /// <summary>
        /// The library table has no square-root entry, so this one is computed here.
        /// </summary>
        public void SquareRoot(float[] src, out float[] dst)
        {
            dst = new float[src.Length];
            for (int i = 0; i < src.Length; i++)
                dst[i] = (float)Math.Sqrt(src[i]);
        }

        public unsafe void Abs(float[] src, out float[] dst)
        {
            dst = new float[src.Length];
            IppStatus status;
            fixed (float* s = src, d = dst)
            {
                // Copying first lets the in-place absolute routine run on dst without changing
                // src; if the copy fails, its status is the one checked.
                status = IppSignal.ippsCopy_32f(s, d, src.Length);
                if (status == IppStatus.ippStsNoErr)
                    status = IppSignal.ippsAbs_32f_I(d, dst.Length);
            }
            IppException.Check(status, "MathsArrayIPP.Abs(float[] src, out float[] dst)");
        }
    }
}
