/*
 * Owns one native FIR state: Alloc builds it from the taps, Run filters blocks through it,
 * SetDelayLine overwrites its stored history, and Dispose frees it, so Alloc must come first and
 * Dispose last.
 */
using IntelIpp;
using NorleFen.Performance;

namespace Velbebex.Performance.IPP.Filters.States
{
    /// <summary>
    /// FIR filter over floats. The delay line holds the last taps.Length inputs and carries over
    /// from one Run to the next.
    /// </summary>
    public unsafe class FIR32State : IFIR32State
    {
        private IppsFIRState_32f* state;
        private int tapsLength;

        public void Alloc(float[] taps)
        {
            IppsFIRState_32f* s;
            IppStatus status;
            fixed (float* t = taps)
                status = IppSignal.ippsFIRInitAlloc_32f(&s, t, taps.Length, null);
            IppException.Check(status, "FIR32State.Alloc(float[] taps)");
            // The old state is freed only after the new one is built and checked, so a failed
            // Alloc leaves the previous filter in use.
            Dispose();
            state = s;
            tapsLength = taps.Length;
        }

        public void Run(float[] src, float[] dst)
        {
            // dst must hold at least src.Length values.
            IppException.CheckRange(dst, 0, src.Length);
            IppStatus status;
            fixed (float* s = src, d = dst)
                status = IppSignal.ippsFIR_32f(s, d, src.Length, state);
            IppException.Check(status, "FIR32State.Run(float[] src, float[] dst)");
        }

        public void SetDelayLine(float[] delayLine)
        {
            // The array must hold at least as many values as the taps Alloc was given.
            IppException.CheckRange(delayLine, 0, tapsLength);
            IppStatus status;
            fixed (float* d = delayLine)
                status = IppSignal.ippsFIRSetDlyLine_32f(state, d);
            IppException.Check(status, "FIR32State.SetDelayLine(float[] delayLine)");
        }

        public void Dispose()
        {
            if (state != null)
                IppSignal.ippsFIRFree_32f(state);
            state = null;
        }
    }
}
