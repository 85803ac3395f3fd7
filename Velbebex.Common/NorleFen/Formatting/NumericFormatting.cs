using System;

namespace NorleFen.Formatting
{
    /// <summary>
    /// Rounds and formats numbers to a number of significant figures or decimal places.
    /// </summary>
    public static class NumericFormatting
    {
        /// <summary>
        /// Rounds <paramref name="value"/> to <paramref name="significantFigures"/> significant
        /// figures, e.g. 0.0123456 to 3 gives 0.0123 and 123456 to 2 gives 120000.
        /// </summary>
        public static double ValueToSignificantFigures(double value, int significantFigures)
        {
            if (significantFigures < 1)
                throw new ArgumentOutOfRangeException(nameof(significantFigures), significantFigures, "At least one significant figure is needed.");
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return value;

            int decimals = significantFigures - 1 - Magnitude(value);
            if (decimals >= 0 && decimals <= 15)
                return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            double scale = Math.Pow(10, Math.Abs(decimals));
            return decimals < 0
                ? Math.Round(value / scale, MidpointRounding.AwayFromZero) * scale
                : Math.Round(value * scale, MidpointRounding.AwayFromZero) / scale;
        }

        /// <summary>
        /// The value rounded to <paramref name="significantFigures"/> significant figures, as text
        /// showing exactly that many figures where they fall after the decimal point, e.g. 1.2 to
        /// 3 gives "1.20" and 1234 to 2 gives "1200".
        /// </summary>
        public static string FormatSignificantFigures(double value, int significantFigures)
        {
            double rounded = ValueToSignificantFigures(value, significantFigures);
            if (double.IsNaN(rounded) || double.IsInfinity(rounded))
                return rounded.ToString();
            int decimals = rounded == 0 ? significantFigures - 1 : significantFigures - 1 - Magnitude(rounded);
            return rounded.ToString("F" + Math.Max(0, decimals));
        }

        public static double ValueToDecimalPlaces(double value, int decimalPlaces)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value;
            return Math.Round(value, decimalPlaces, MidpointRounding.AwayFromZero);
        }

        public static string FormatDecimalPlaces(double value, int decimalPlaces)
        {
            return ValueToDecimalPlaces(value, decimalPlaces).ToString("F" + decimalPlaces);
        }

        // The power of ten of the value's leading digit, e.g. 2 for 123.4 and -3 for 0.00123.
        private static int Magnitude(double value)
        {
            return (int)Math.Floor(Math.Log10(Math.Abs(value)));
        }
    }
}
