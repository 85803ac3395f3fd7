/*
 * Reduces a list of capture vectors to one vector. Its phase is the circular mean of the surviving
 * phases and its magnitude is their arithmetic mean. The capture farthest out is discarded one at
 * a time until every remaining phase lies within tolerance × 2π of the mean. The caller's list is
 * sorted and shrunk in place.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.Strobe
{
    public static class StrobeResultAverager
    {
        public static Vector CalculatePhaseAndMagnitudeStatistic(List<Vector> results, double tolerance)
        {
            double mean;
            // With tolerance 0.05 (a limit of 0.314 rad), phases 0.1, 0.2 and 3.0 give a mean near
            // 0.42, so 3.0 is removed; 0.1 and 0.2 then give a mean of 0.15, and both are within
            // 0.05 of it.
            while (!PhasesAreWithinTolerance(results, tolerance, out mean))
            {
                // The sort is on the wrapped phase difference, descending, so the capture
                // removed is the one furthest from the mean in either direction.
                Vector meanVector = Vector.PolarVector(mean, 1);
                results.Sort((a, b) => b.PhaseDifference(meanVector).CompareTo(a.PhaseDifference(meanVector)));
                results.RemoveAt(0);
            }

            return Vector.PolarVector(mean, FindMeanMagnitude(results));
        }

        private static bool PhasesAreWithinTolerance(List<Vector> vectors, double tolerance, out double estimatedMean)
        {
            estimatedMean = EstimateMean(vectors);
            foreach (Vector v in vectors)
            {
                if (v.PhaseDifference(Vector.PolarVector(estimatedMean, 1)) > 2 * Math.PI * tolerance)
                {
                    return false;
                }
            }
            return true;
        }

        private static double EstimateMean(List<Vector> vectors)
        {
            if (vectors.Count == 0)
            {
                // An empty list gives phase 0, and FindMeanMagnitude gives 0 too, so an empty
                // input yields a zero vector.
                return 0;
            }

            double sumCos = 0;
            double sumSin = 0;
            foreach (Vector v in vectors)
            {
                sumCos += Math.Cos(v.Phase);
                sumSin += Math.Sin(v.Phase);
            }
            // Atan2 of the summed sines and cosines averages across the 0/2π wrap, and the result
            // is then moved into [0, 2π).
            return ProcessingFunctions.CheckAngle(Math.Atan2(sumSin, sumCos));
        }

        private static double FindMeanMagnitude(List<Vector> vectors)
        {
            if (vectors.Count == 0)
            {
                return 0;
            }

            double sum = 0;
            foreach(Vector v in vectors)
            {
                sum += v.Magnitude;
            }
            return sum/vectors.Count;
        }
    }

}
