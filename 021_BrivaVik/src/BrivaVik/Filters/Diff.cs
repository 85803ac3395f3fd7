/*
 * Turns a signal into its sample-to-sample differences, scaled by the x spacing so the result is a
 * change per unit of x. An overload taking the base Signal type picks the typed overload by
 * runtime type, and each typed overload builds a result one sample shorter than its input.
 */
namespace BrivaVik.Filters
{
    public class Diff
    {
        int avgCount;

        public Diff()
        {
            avgCount = 1;
        }

        public Diff(int avgCount)
        {
            this.avgCount = avgCount;
        }

        public Signals.Signal Run(Signals.Signal s)
        {
            if (s is Signals.SignalS)
                return Run((Signals.SignalS)s);

            if (s is Signals.SignalI)
                return Run((Signals.SignalI)s);

            if (s is Signals.SignalF)
                return Run((Signals.SignalF)s);

            if (s is Signals.SignalD)
                return Run((Signals.SignalD)s);

            // Signal types other than the four handled above end in this exception.
            throw new System.NotImplementedException("Not implemented for data type " + s.GetType());
        }

        public Signals.SignalS Run(Signals.SignalS s)
        {
            Signals.SignalS result = new Signals.SignalS(s.Data.Length - 1, s.ScaleX, s.ScaleY / s.ScaleX);
            result.Data = ArrayTools.Diff(s.Data);
            result.Invalidate();
            return result;
        }

        public Signals.SignalI Run(Signals.SignalI s)
        {
            Signals.SignalI result = new Signals.SignalI(s.Data.Length - 1, s.ScaleX, s.ScaleY / s.ScaleX);
            result.Data = ArrayTools.Diff(s.Data);
            result.Invalidate();
            return result;
        }

        public Signals.SignalF Run(Signals.SignalF s)
        {
            Signals.SignalF result = s.CloneEmpty();
            result.Data = new float[s.Data.Length - 1];
            result.Data = ArrayTools.Diff(s.Data);
            // Dividing by ScaleX, the x distance between samples, turns each difference into a
            // rate: a step of 3 across samples 0.5 apart becomes 6.
            result.Scale(1 / s.ScaleX);
            result.Invalidate();
            return result;
        }

        public Signals.SignalD Run(Signals.SignalD s)
        {
            Signals.SignalD result = new Signals.SignalD(s.Data.Length - 1, s.ScaleX);
            result.Data = ArrayTools.Diff(s.Data);
            result.Scale(1 / s.ScaleX);
            result.Invalidate();
            return result;
        }
    }
}
