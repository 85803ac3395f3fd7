/*
 * Runs an FIR filter over doubles using a circular delay line whose write position moves back by
 * one slot per sample. Each new sample is stored at position, so coefficient i pairs with the
 * sample taken i steps earlier, at delayLine[(position + i) mod length]. This state carries across
 * RunOne and Run calls.
 */
using System;
using BrivaVik.Filters;

namespace Converters
{
    class DelayLineFilter : FIRD
    {
        protected double[] coefficients;
        protected double[] delayLine;
        int position;

        public override int Length
        {
            get { return coefficients.Length; }
            set { throw new NotSupportedException(); }
        }

        public override double[] Coefficients
        {
            get { return coefficients; }
        }

        public override double[] DelayLine
        {
            get { return delayLine; }
        }

        /// <summary>
        /// The coefficients array reference is kept as given and must hold at least one element,
        /// because coefficients[0] is read for every sample.
        /// </summary>
        public DelayLineFilter(double[] coefficients)
        {
            this.coefficients = coefficients;
            delayLine = new double[coefficients.Length];
            position = 0;
        }

        public override double RunOne(double v)
        {
            delayLine[position] = v;
            double f = coefficients[0] * v;
            // The two loops split the wrap-around instead of using a modulo: with 4 coefficients
            // and position 1, k is 3, taps 1 and 2 read delayLine[2] and delayLine[3], and tap 3
            // wraps to delayLine[0].
            int k = (coefficients.Length - position);
            int i;
            for (i = 1; i < k; ++i)
            {
                f += coefficients[i] * delayLine[i + position];
            }
            for (; i < coefficients.Length; ++i)
            {
                f += coefficients[i] * delayLine[i - k];
            }
            // Stepping back, wrapping from 0 to the last slot, moves position onto the oldest
            // sample, which the next input overwrites.
            if (position == 0)
            {
                position = delayLine.Length - 1;
            }
            else
            {
                --position;
            }
            return f;
        }

        public override double[] Run(double[] a)
        {
            int x = a.Length;
            double[] h = new double[x];
            for (int i = 0; i < x; ++i)
            {
                double v = a[i];

                // Same per-sample step as RunOne, written inline.
                delayLine[position] = v;
                double f1 = coefficients[0] * v;
                int k = (coefficients.Length - position);
                int j;
                for (j = 1; j < k; ++j)
                {
                    f1 += coefficients[j] * delayLine[j + position];
                }
                for (; j < coefficients.Length; ++j)
                {
                    f1 += coefficients[j] * delayLine[j - k];
                }
                h[i] = f1;
                if (position == 0)
                {
                    position = delayLine.Length - 1;
                }
                else
                {
                    --position;
                }
            }
            return h;
        }

        public override BrivaVik.Signals.SignalD Run(BrivaVik.Signals.SignalD a)
        {
            BrivaVik.Signals.SignalD sig = a.CloneEmpty();
            sig.Data = Run(a.Data);
            sig.Invalidate();
            return sig;
        }

        public override void ClearDelayLine()
        {
            // Only the stored values are reset; position stays where it is.
            Array.Clear(delayLine, 0, delayLine.Length);
        }

        public override void ClearDelayLine(double v)
        {
            BrivaVik.ArrayTools.SetValue(delayLine, v);
        }
    }
}
