using System.Runtime.InteropServices;

namespace NorleFen.Performance
{
    /// <summary>
    /// A single-precision complex value laid out as the signal library expects: real part, then
    /// imaginary part.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Ipp32fc
    {
        public float re;
        public float im;

        public Ipp32fc(float re, float im)
        {
            this.re = re;
            this.im = im;
        }
    }
}
