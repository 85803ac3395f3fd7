/*
 * Double-precision FIR filter on a native state that Alloc creates from the taps and Dispose
 * releases; Run processes one block at a time and SetDelayLine seeds the history before a Run.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters.States
{
    /// <summary>
    /// FIR filter over doubles. The delay line holds the last taps.Length inputs and carries over
    /// from one Run to the next.
    /// </summary>
    public unsafe class FIR64State : IFIR64State
    {
        private IppsFIRState_64f* state;
        private int tapsLength;

        public void Alloc(double[] taps)
        {
            IppsFIRState_64f* s;
            IppStatus status;
            fixed (double* t = taps)
                status = IppSignal.ippsFIRInitAlloc_64f(&s, t, taps.Length, null);
            IppException.Check(status, "FIR64State.Alloc(double[] taps)");
            // Building the new state before releasing the old keeps the object usable if the
            // native init reports a failure.
            Dispose();
            state = s;
            tapsLength = taps.Length;
        }

        public void Run(double[] src, double[] dst)
        {
            // Fails the range check unless dst has room for every input value.
            IppException.CheckRange(dst, 0, src.Length);
            IppStatus status;
            fixed (double* s = src, d = dst)
                status = IppSignal.ippsFIR_64f(s, d, src.Length, state);
            IppException.Check(status, "FIR64State.Run(double[] src, double[] dst)");
        }

        public void SetDelayLine(double[] delayLine)
        {
            // Requires delayLine to hold at least tapsLength values.
            IppException.CheckRange(delayLine, 0, tapsLength);
            IppStatus status;
            fixed (double* d = delayLine)
                status = IppSignal.ippsFIRSetDlyLine_64f(state, d);
            IppException.Check(status, "FIR64State.SetDelayLine(double[] delayLine)");
        }

        public void Dispose()
        {
            if (state != null)
                IppSignal.ippsFIRFree_64f(state);
            // Clearing the pointer keeps repeated Dispose calls harmless.
            state = null;
        }
    }
}
