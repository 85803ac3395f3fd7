/*
 * Averages repeated magnitude readings while discarding outliers. The mean is recomputed and the
 * reading furthest from it is removed until every remaining reading lies within the absolute
 * tolerance of the mean. The caller's list is sorted and shortened in place.
 */
using System;
using System.Collections.Generic;

namespace PropshaftBalancing.Analyser.NoPhase
{
    public static class NoPhaseResultAverager
    {
        public static double CalculatePhaseAndMagnitudeStatistic(List<double> results, double tolerance)
        {
            double magnitude;

            // Example with tolerance 0.05: [1.00, 1.02, 1.50] has mean 1.1733, and 1.50 is 0.33
            // away, so it is removed; [1.00, 1.02] has mean 1.01 and passes. A single value always
            // equals its own mean, so the loop ends, and an empty list averages to 0 and passes.
            while (!Validate(results, tolerance, out magnitude))
            {
                // Sorts by absolute distance, largest first, so RemoveAt(0) drops the value
                // furthest from the mean.
                results.Sort((first, second) => Math.Abs(second - magnitude).CompareTo(Math.Abs(first - magnitude)));
                results.RemoveAt(0);
            }
            return magnitude;
        }

        private static bool Validate(List<double> results, double tolerance, out double magnitude)
        {
            magnitude = Average(results);

            foreach (var result in results)
            {
                if (Math.Abs(result - magnitude) > tolerance)
                    return false;
            }
            return true;
        }

        private static double Average(List<double> items)
        {
            if (items.Count == 0)
                return 0;

            double total = 0;

            foreach (var o in items)
            {
                total += o;
            }
            return total/items.Count;
        }
    }
}
