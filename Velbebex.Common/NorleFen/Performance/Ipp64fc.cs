using System.Runtime.InteropServices;

namespace NorleFen.Performance
{
    /// <summary>
    /// A double-precision complex value laid out as the signal library expects: real part, then
    /// imaginary part. Arrays of it are pinned and handed to the native code as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Ipp64fc
    {
        public double re;
        public double im;

        public Ipp64fc(double re, double im)
        {
            this.re = re;
            this.im = im;
        }
    }
}
