/*
 * Multiplies a float array in place by a Hann, Hamming, Bartlett or standard Blackman window
 * spanning its whole length; each method pins the array, runs the matching IPP routine and checks
 * the status.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters
{
    public class WindowsIPP : IWindows
    {
        public unsafe void WindowHann(float[] srcDst)
        {
            IppStatus status;
            // The window always spans the whole array; there is no start or length parameter, so
            // windowing part of an array needs a separate array.
            fixed (float* d = srcDst)
                status = IppSignal.ippsWinHann_32f_I(d, srcDst.Length);
            IppException.Check(status, "WindowsIPP.WindowHann(float[] srcDst)");
        }

        public unsafe void WindowHamming(float[] srcDst)
        {
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsWinHamming_32f_I(d, srcDst.Length);
            IppException.Check(status, "WindowsIPP.WindowHamming(float[] srcDst)");
        }

        public unsafe void WindowBartlett(float[] srcDst)
        {
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsWinBartlett_32f_I(d, srcDst.Length);
            IppException.Check(status, "WindowsIPP.WindowBartlett(float[] srcDst)");
        }

        public unsafe void WindowBlackmanStd(float[] srcDst)
        {
            IppStatus status;
            fixed (float* d = srcDst)
                status = IppSignal.ippsWinBlackmanStd_32f_I(d, srcDst.Length);
            IppException.Check(status, "WindowsIPP.WindowBlackmanStd(float[] srcDst)");
        }
    }
}
