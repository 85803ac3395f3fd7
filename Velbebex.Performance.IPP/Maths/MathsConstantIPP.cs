/*
 * Applies one float constant to every element of an array in place, dividing, multiplying, or
 * subtracting over a checked range.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Maths
{
    public class MathsConstantIPP : IMathsConstant
    {
        public unsafe void DivideByConstant(float[] srcDst, float value)
        {
            IppStatus status;
            // Covers the whole array; division and multiplication have no range form.
            fixed (float* d = srcDst)
                status = IppSignal.ippsDivC_32f_I(value, d, srcDst.Length);
            IppException.Check(status, "MathsConstantIPP.DivideByConstant(float[] srcDst, float value)");
        }

        public unsafe void MultiplyConstant(float[] srcDst, float value)
        {
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsMulC_32f_I(value, d, srcDst.Length);
            IppException.Check(status, "MathsConstantIPP.MultiplyConstant(float[] srcDst, float value)");
        }

        public unsafe void SubtractConstant(int start, int len, float[] srcDst, float value)
        {
            // Only elements start to start + len - 1 change; for example, start 2 and len 3
            // subtract value from elements 2, 3 and 4.
            IppException.CheckRange(srcDst, start, len);
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsSubC_32f_I(value, d + start, len);
            IppException.Check(status, "MathsConstantIPP.SubtractConstant(int start, int len, float[] srcDst, float value)");
        }
    }
}
