/*
 * Finds where a short-sample signal crosses the midpoint of its Y range and turns each complete
 * pulse or cycle into one XY point. Each point's X is the time of the edge that starts the
 * measured interval. Its Y is a width, in the signal's X unit, or a duty ratio. Run walks the
 * samples once with a two-state edge tracker and calls one of the Measure helpers on each
 * qualifying edge.
 */
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik
{
    /// <summary>
    /// Implements a basic pulse analysis.
    /// </summary>
    public class PulseWidth
    {
        /// <summary>
        /// Chooses which edge produces a point and what is measured. Width modes fire on the edge
        /// that closes a pulse; duty modes fire on the edge that closes a full period.
        /// </summary>
        public enum PulseWidthMode
        {
            HighPulseWidth,

            LowPulseWidth,

            HighDutyCycle,
            
            LowDutyCycle
        }
        
        protected PulseWidthMode mode;

        /// <summary>
        /// A value of 0 or less, including the default −1, means no limit. Otherwise Run stops once
        /// this many points have been produced.
        /// </summary>
        protected int maxCycles;

        public PulseWidth()
        {
            this.mode = PulseWidthMode.HighPulseWidth;
            this.maxCycles = -1;
        
        }

        public PulseWidth(PulseWidthMode mode)
        {
            this.mode = mode;
            this.maxCycles = -1;
        }
        public PulseWidth(PulseWidthMode mode, int maxCycles)
        {
            this.mode = mode;
            this.maxCycles = maxCycles;
        }

        public XYSignalD Run(SignalS s)
        {
            // The threshold is the raw midpoint of the Y range; e.g. a range of −1..1 with ScaleY
            // 0.001 gives level 0. Samples above it count as high, and samples at or below it
            // count as low.
            short level = (short)((s.RangeY.Low + s.RangeY.Length / 2) / s.ScaleY);
            XYSignalD r = new XYSignalD();
            r.UnitX = s.UnitX;
            if (mode == PulseWidthMode.LowDutyCycle || mode == PulseWidthMode.HighDutyCycle)
                r.UnitY = BrivaVik.Units.StaticUnits.Percentage;
            else if (mode == PulseWidthMode.LowPulseWidth || mode == PulseWidthMode.HighPulseWidth)
                r.UnitY = s.UnitX;
            // OffsetX − 1 marks "no edge seen yet". Real edges are found at index ≥ 1, so they are
            // later than OffsetX, and the > OffsetX checks below skip partial pulses at the start.
            double timePosEdge0 = s.OffsetX - 1;
            double timeNegEdge = s.OffsetX - 1;
            EdgeState which = EdgeState.High;
            // The initial state depends on sample 0, so no edge is reported at index 0. An empty
            // Data throws here.
            if (s.Data[0] > level) which = EdgeState.Low2;
            for (int i = 0; i < s.Data.Length; i++)
            {
                if (which == EdgeState.High)
                {
                    if (s.Data[i] > level)
                    {
                        double timePosEdge1 = s.OffsetX + i * s.ScaleX;
                        if (mode == PulseWidthMode.LowPulseWidth)
                        {
                            if (timeNegEdge > s.OffsetX)
                                r.AddSample(timeNegEdge, MeasureLowPulseWidth(timeNegEdge, timePosEdge1));
                        }
                        else if (mode == PulseWidthMode.HighDutyCycle)
                        {
                            // Example: rising edges at 0.1 and 0.3 with a falling edge at 0.15
                            // give (0.15 − 0.1)/(0.3 − 0.1) = 0.25.
                            if (timePosEdge0 > s.OffsetX)
                                r.AddSample(timePosEdge0, MeasureHighDutyCycle(timePosEdge0, timeNegEdge, timePosEdge1));
                        }
                        timePosEdge0 = timePosEdge1;
                        which = EdgeState.Low2;
                    }
                }
                else if (which == EdgeState.Low2)
                {
                    if (s.Data[i] <= level)
                    {
                        double timeNegEdge1 = s.OffsetX + i * s.ScaleX;
                        if (mode == PulseWidthMode.HighPulseWidth)
                        {
                            if (timePosEdge0 > s.OffsetX)
                                r.AddSample(timePosEdge0, MeasureHighPulseWidth(timePosEdge0, timeNegEdge1));
                        }
                        else if (mode == PulseWidthMode.LowDutyCycle)
                        {
                            if (timeNegEdge > s.OffsetX)
                                r.AddSample(timeNegEdge, MeasureLowDutyCycle(timeNegEdge, timePosEdge0, timeNegEdge1));
                        }
                        timeNegEdge = timeNegEdge1;
                        which = EdgeState.High;
                    }
                }
                // The limit is checked after every sample, and only points already added are
                // counted.
                if (maxCycles > 0 && r.DataLength >= maxCycles)
                    break;
            }
            r.Invalidate();
            return r;
        }

        /// <summary>
        /// Applies when <see cref="PulseWidthMode"/> is HighPulseWidth.
        /// </summary>
        protected double MeasureHighPulseWidth(double timePosEdge, double timeNegEdge)
        {
            return timeNegEdge - timePosEdge;
        }

        /// <summary>
        /// Applies when <see cref="PulseWidthMode"/> is LowPulseWidth.
        /// </summary>
        protected double MeasureLowPulseWidth(double timeNegEdge, double timePosEdge)
        {
            return timePosEdge - timeNegEdge;
        }

        /// <summary>
        /// Applies when <see cref="PulseWidthMode"/> is HighDutyCycle.
        /// </summary>
        protected double MeasureHighDutyCycle(double timePosEdge0, double timeNegEdge, double timePosEdge1)
        {
            // The result is a fraction in 0..1 and is not multiplied by 100, although Run sets the
            // Y unit to Percentage.
            return (timeNegEdge - timePosEdge0) / (timePosEdge1 - timePosEdge0);
        }

        /// <summary>
        /// Applies when <see cref="PulseWidthMode"/> is LowDutyCycle.
        /// </summary>
        protected double MeasureLowDutyCycle(double timeNegEdge0, double timePosEdge, double timeNegEdge1)
        {
            return (timePosEdge - timeNegEdge0) / (timeNegEdge1 - timeNegEdge0);
        }


        /// <summary>
        /// High means waiting for a rising crossing (a sample above the level); Low2 means waiting
        /// for a falling one (a sample at or below it).
        /// </summary>
        private enum EdgeState
        {
            High,

            Low2
        }
    }
}
