/*
 * Direct-form FIR filter: each input is pushed into a delay line, the output is the sum of each
 * coefficient times its delayed input, and the line is then shifted one place. The delay line
 * persists across RunOne and Run calls, so successive calls continue one stream until
 * ClearDelayLine resets it.
 */
namespace Converters
{
    class DirectFirFilter : BrivaVik.Filters.FIRD
    {
        protected double[] coefficients;
        public override int Length
        {
            get
            {
                return coefficients.Length;
            }
            set
            {
                // The tap count is fixed by the coefficient array given to the constructor.
                throw new System.NotSupportedException();
            }
        }
        public override double[] Coefficients
        { get { return coefficients; } }
        protected double[] delayLine;
        public override double[] DelayLine
        { get { return delayLine; } }
        public DirectFirFilter(double[] coefficients)
        {
            // The array is kept by reference, so later changes to it by the caller alter the
            // filter.
            this.coefficients = coefficients;
            delayLine = new double[coefficients.Length];
        }

        public override double RunOne(double value)
        {
            // Slot i holds the input from i steps ago; slot 0 is overwritten here, so only slots 1
            // onward carry history. With coefficients {0.5, 0.5}, inputs 2 then 4 give 1 and then
            // 3.
            delayLine[0] = value;

            double result = coefficients[0] * value;
            for (int i = 1; i < coefficients.Length; i++)
                result += coefficients[i] * delayLine[i];

            // Shifting from the end backwards moves each value one slot older before it can be
            // overwritten; the oldest value falls off.
            for (int i = delayLine.Length - 2; i >= 0; i--)
                delayLine[i + 1] = delayLine[i];

            return result;
        }

        public override double[] Run(double[] input)
        {
            int p = input.Length;
            int n = coefficients.Length;
            double[] result = new double[p];

            for (int j = 0; j < p; j++)
            {
                double v = input[j];
                delayLine[0] = v;

                double w = coefficients[0] * v;
                for (int i = 1; i < n; i++)
                    w += coefficients[i] * delayLine[i];
                result[j] = w;

                for (int i = n - 2; i >= 0; i--)
                    delayLine[i + 1] = delayLine[i];
            }

            return result;
        }

        public override BrivaVik.Signals.SignalD Run(BrivaVik.Signals.SignalD signal)
        {
            BrivaVik.Signals.SignalD result = signal.CloneEmpty();
            result.Data = Run(signal.Data);
            result.Invalidate();

            return result;
        }

        public override void ClearDelayLine()
        {
            System.Array.Clear(delayLine, 0, delayLine.Length);
        }

        public override void ClearDelayLine(double value)
        {
            // Filling every slot with value acts as if the input had been constant at that value.
            BrivaVik.ArrayTools.SetValue(delayLine, value);
        }
    }
}
