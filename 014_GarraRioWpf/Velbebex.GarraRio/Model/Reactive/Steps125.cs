using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velbebex.GarraRio.Reactive
{
    /// <summary>
    /// The 1-2-5 series of the scope's choices (ranges, times a division): 1, 2, 5, 10, 20, 50 ...
    /// </summary>
    internal static class Steps125
    {
        private static readonly double[] Mantissas = { 1, 2, 5 };

        /// <summary>
        /// The values of the series from the first at or above <paramref name="min"/> to the last at or below
        /// <paramref name="max"/>.
        /// </summary>
        public static IReadOnlyList<double> Between(double min, double max)
        {
            var values = new List<double>();
            if (!(min > 0) || !(max >= min) || double.IsInfinity(max))
                return values;

            for (var decade = Math.Floor(Math.Log10(min)); Math.Pow(10, decade) <= max * (1 + 1e-9); decade++)
            {
                foreach (var mantissa in Mantissas)
                {
                    // Rounded to 12 significant figures, so that e.g. 2e-9 is 2e-9 and not 1.9999999999999998e-9.
                    var value = double.Parse((mantissa * Math.Pow(10, decade)).ToString("G12", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    if (value >= min * (1 - 1e-9) && value <= max * (1 + 1e-9))
                        values.Add(value);
                }
            }

            return values;
        }
    }
}
