/*
 * Keeps a native FIR state whose taps are doubles while the data are floats: Alloc builds it, Run
 * filters each block and keeps the history for the next, SetDelayLine replaces that history, and
 * Dispose frees it.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters.States
{
    /// <summary>
    /// FIR filter with double taps over float samples. The delay line holds the last
    /// taps.Length inputs and carries over from one Run to the next.
    /// </summary>
    public unsafe class FIR6432State : IFIR6432State
    {
        private IppsFIRState64f_32f* state;
        private int tapsLength;

        public void Alloc(double[] taps)
        {
            IppsFIRState64f_32f* s;
            IppStatus status;
            fixed (double* t = taps)
                status = IppSignal.ippsFIRInitAlloc64f_32f(&s, t, taps.Length, null);
            IppException.Check(status, "FIR6432State.Alloc(double[] taps)");
            // Freeing after the check means an Alloc that fails keeps the earlier state.
            Dispose();
            state = s;
            tapsLength = taps.Length;
        }

        public void Run(float[] src, float[] dst)
        {
            // Only dst is range-checked, against src.Length.
            IppException.CheckRange(dst, 0, src.Length);
            IppStatus status;
            fixed (float* s = src, d = dst)
                status = IppSignal.ippsFIR64f_32f(s, d, src.Length, state);
            IppException.Check(status, "FIR6432State.Run(float[] src, float[] dst)");
        }

        public void SetDelayLine(float[] delayLine)
        {
            // tapsLength from the last successful Alloc sets the required length.
            IppException.CheckRange(delayLine, 0, tapsLength);
            IppStatus status;
            fixed (float* d = delayLine)
                status = IppSignal.ippsFIRSetDlyLine64f_32f(state, d);
            IppException.Check(status, "FIR6432State.SetDelayLine(float[] delayLine)");
        }

        public void Dispose()
        {
            if (state != null)
                IppSignal.ippsFIRFree64f_32f(state);
            // Setting null makes a second Dispose, including the one inside Alloc, do nothing.
            state = null;
        }
    }
}
