/*
 * Fills len elements of dst from index start with value, after checking that the range lies inside
 * dst, and passes the IPP status to IppException.Check.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Array
{
    public class ArrayIPP : IArray
    {
        public unsafe void Set(int start, int len, float[] dst, float value)
        {
            IppException.CheckRange(dst, start, len);
            IppStatus status;
            fixed (float* p = dst)
                status = IppSignal.ippsSet_32f(value, p + start, len);
            IppException.Check(status, "ArrayIPP.Set(int start, int len, float[] dst, float value)");
        }
    }
}
