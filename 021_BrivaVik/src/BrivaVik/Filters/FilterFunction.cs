/*
 * Builds Butterworth magnitude responses as arrays of per-bin gains: 1 / (1 + (i / v)^(2·order))
 * for low pass and its complement for high pass, where v is the cutoff in bins. A FilterFunction
 * instance stores kind, type, order and cutoff frequency. Its ToArray methods turn the cutoff into
 * a fraction of the Nyquist value before calling the static low-pass builders.
 */
using Converters;

namespace BrivaVik.Filters
{
    public class FilterFunction
    {
        public enum FilterKind
        {
            Butterworth, 
        }

        private FilterKind function;
        private FilterType type;
        private double frequency;
        private int order;

        public static float[] ButterWorthLowPassF(int length, double relFreq,
            int order)
        {
            float[] numerator = new float[length];
            // v is the cutoff index: relFreq 0.1 over 100 bins puts it at bin 10.
            float v = (float)(relFreq * length);
            int orderD = order * 2;
            // divisor / (divisor + i^2n) equals 1 / (1 + (i / v)^2n), computed without dividing by
            // v. With v = 10 and order 2, bin 0 gives 1, bin 10 gives 0.5 and bin 20 gives 10000 /
            // 170000, about 0.059. If v is 0, bin 0 comes out NaN from 0 / 0.
            float divisor = (float)System.Math.Pow(v, orderD);
            for (int i = 0; i < length; i++)
                numerator[i] = (float)(divisor / (divisor + System.Math.Pow(i, orderD)));

            return numerator;
        }

        public static double[] ButterWorthLowPassD(int length, double relFreq,
            int order)
        {
            double[] numerator = new double[length];
            double v = relFreq * length;
            int orderD = order * 2;
            float divisor = (float)System.Math.Pow(v, orderD);
            for (int i = 0; i < length; i++)
                numerator[i] = divisor / (divisor + System.Math.Pow(i, orderD));

            return numerator;
        }

        public static float[] ButterWorthHighPassF(int length, double relFreq,
            int order)
        {
            float[] numerator = new float[length];
            double v = relFreq * length;
            int orderD = order * 2;
            float divisor = (float)System.Math.Pow(v, orderD);
            for (int i = 0; i < length; i++)
            {
                // Mirror of the low pass: 0 at bin 0, 0.5 at bin v, rising toward 1 above it.
                double value = System.Math.Pow(i, orderD);
                // The division is done in double and narrowed to float; the value is 0 at i = 0.
                numerator[i] = (float)(value / (value + divisor));
            }

            return numerator;
        }

        public static double[] ButterWorthHighPassD(int length, double relFreq,
            int order)
        {
            double[] numerator = new double[length];
            double v = relFreq * length;
            int orderD = order * 2;
            double divisor = System.Math.Pow(v, orderD);
            for (int i = 0; i < length; i++)
            {
                double value = System.Math.Pow(i, orderD);
                numerator[i] = value / (value + divisor);
            }

            return numerator;
        }

        /// <summary>
        /// Integer power by squaring: Pow(2, 5) = 2 · Pow(2, 4), Pow(2, 4) = Pow(2, 2)², Pow(2, 2)
        /// = Pow(2, 1)² = 4, so the result is 32.
        /// </summary>
        private static int Pow(int value, int exp)
        {
            if (exp == 0)
                return 1;

            if (exp == 1)
                return value;

            if (exp % 2 == 0)
            {
                int result = Pow(value, exp / 2);
                return result * result;
            }

            return value * Pow(value, exp - 1);
        }

        public FilterFunction(FilterKind function, FilterType type, int order,
            double frequency)
        {
            this.function = function;
            this.type = type;
            this.order = order;
            this.frequency = frequency;
        }

        /// <summary>
        /// frequency / nyquist gives the cutoff as a fraction of the array: frequency 1000 with
        /// nyquist 5000 over 100 bins puts the half-gain point at bin 20. Only the Butterworth low
        /// pass is built; any other combination throws NotImplementedException.
        /// </summary>
        public float[] ToArrayF(int length, double nyquist)
        {
            if (function == FilterKind.Butterworth)
                switch (type)
                {
                    case FilterType.LowPass:
                        return ButterWorthLowPassF(length, frequency / nyquist, order);
                }

            throw new System.NotImplementedException();
        }

        public double[] ToArrayD(int length, double nyquist)
        {
            if (function == FilterKind.Butterworth)
                switch (type)
                {
                    case FilterType.LowPass:
                        return ButterWorthLowPassD(length, frequency / nyquist, order);
                }

            throw new System.NotImplementedException();
        }
    }
}
