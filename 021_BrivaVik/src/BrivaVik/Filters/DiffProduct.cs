/*
 * Marks dips in a signal: each sample is compared with the samples x0 positions before and after
 * it, and the two rises, clipped at zero, are multiplied. The static overloads do the per-type
 * arithmetic on raw arrays. The instance overloads turn Threshold, an x distance, into the sample
 * offset x0 and put the resulting array into an empty clone of the input signal.
 */
namespace BrivaVik.Filters
{
    public class DiffProduct
    {
        protected double threshold;

        public static short[] Run(short[] a, int x0)
        {
            // The result keeps the input length; the first and last x0 entries are never written
            // and stay 0.
            short[] array = new short[a.Length];

            // For a = {5, 1, 4} and x0 = 1 only i = 1 runs: the rises are 4 and 3, giving {0, 12,
            // 0}. With x0 of 0 every product is 0, and with x0 at least half the length the loop
            // does not run at all.
            for (int i = x0; i < a.Length - x0; i++)
            {
                int v1 = a[i - x0] - a[i];
                // A neighbour lower than the sample gives no rise, so only points below both
                // neighbours score above 0.
                if (v1 < 0)
                    v1 = 0;

                int v2 = a[i + x0] - a[i];
                if (v2 < 0)
                    v2 = 0;

                // The product can exceed the short range (rises of 200 and 300 give 60000),
                // so it saturates at short.MaxValue.
                array[i] = (short)System.Math.Min((long)v1 * v2, short.MaxValue);
            }

            return array;
        }

        public static int[] Run(int[] a, int x0)
        {
            int[] array = new int[a.Length];

            for (int i = x0; i < a.Length - x0; i++)
            {
                int v1 = a[i - x0] - a[i];
                if (v1 < 0)
                    v1 = 0;

                int v2 = a[i + x0] - a[i];
                if (v2 < 0)
                    v2 = 0;

                array[i] = (int)(v1 * v2);
            }

            return array;
        }

        public static float[] Run(float[] a, int x0)
        {
            float[] array = new float[a.Length];

            for (int i = x0; i < a.Length - x0; i++)
            {
                float v1 = a[i - x0] - a[i];
                if (v1 < 0)
                    v1 = 0;

                float v2 = a[i + x0] - a[i];
                if (v2 < 0)
                    v2 = 0;

                array[i] = v1 * v2;
            }

            return array;
        }

        public static double[] Run(double[] a, int x0)
        {
            double[] array = new double[a.Length];

            for (int i = x0; i < a.Length - x0; i++)
            {
                double v1 = a[i - x0] - a[i];
                if (v1 < 0)
                    v1 = 0;

                double v2 = a[i + x0] - a[i];
                if (v2 < 0)
                    v2 = 0;

                array[i] = v1 * v2;
            }

            return array;
        }

        public double Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        /// <summary>
        /// t0 is in the same x units as ScaleX, not in samples.
        /// </summary>
        public DiffProduct(double t0)
        {
            threshold = t0;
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

            throw new System.NotImplementedException("Not implemented for data type " + s.GetType());
        }

        public Signals.SignalS Run(Signals.SignalS s)
        {
            Signals.SignalS result = s.CloneEmpty();
            // Threshold 2.6 with ScaleX 0.25 gives 10.4, which the cast truncates to an offset of
            // 10 samples.
            result.Data = Run(s.Data, (int)(Threshold / s.ScaleX));

            return result;
        }

        public Signals.SignalI Run(Signals.SignalI s)
        {
            Signals.SignalI result = s.CloneEmpty();
            result.Data = Run(s.Data, (int)(Threshold / s.ScaleX));

            return result;
        }

        public Signals.SignalF Run(Signals.SignalF s)
        {
            Signals.SignalF result = s.CloneEmpty();
            result.Data = Run(s.Data, (int)(Threshold / s.ScaleX));

            return result;
        }

        public Signals.SignalD Run(Signals.SignalD s)
        {
            Signals.SignalD result = s.CloneEmpty();
            result.Data = Run(s.Data, (int)(Threshold / s.ScaleX));

            return result;
        }
    }
}
