/*
 * Estimates a shaft's imbalance from four vibration magnitudes: a baseline run and three runs with
 * a trial weight at 0, +Angle and -Angle. CalcMagnitude derives the imbalance phase through a
 * cosine-rule lookup, and AmplitudeFinder estimates the response to the trial weight. The ratio of
 * the known trial weight to that response then scales the baseline into weight units.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.NoPhase
{
    public class ThreePointCalibration
    {
        private readonly CosineRuleLookUp lookup;
        public ThreePointCalibration(double angle)
        {
            Angle = angle;
            lookup = new CosineRuleLookUp(Angle);
        }

        public double Angle { get; }

        public Vector CalcMagnitude(double magnitude0, double magnitude1, double magnitude2, double magnitude3, double calibrationWeight, out double factor)
        {
            // A baseline larger than all three trial readings is rejected with
            // ArithmeticException.
            if (magnitude0 > magnitude1 && magnitude0 > magnitude2 && magnitude0 > magnitude3)
            {
                throw new ArithmeticException();
            }
            var vectors = new List<Vector>
            {
                Vector.PolarVector(0, magnitude1), 
                Vector.PolarVector(Angle, magnitude2), 
                Vector.PolarVector(-Angle, magnitude3)
            };
            // Sorted by magnitude in ascending order, so the last vector is the largest trial
            // reading, whose phase is passed to the lookup.
            vectors.Sort((a, b) => a.Magnitude.CompareTo(b.Magnitude));

            var k = ((magnitude1*magnitude1) - (magnitude2*magnitude2))/(magnitude1*magnitude1 - magnitude3*magnitude3);
            var phase = lookup.Lookup(k, vectors[vectors.Count - 1].Phase);
            // A zero baseline returns a zero-magnitude vector at the looked-up phase with factor
            // 0, before AmplitudeFinder would divide by it.
            if (magnitude0 == 0)
            {
                factor = 0;

                return Vector.PolarVector(phase, magnitude0);
            }

            var magnitude = AmplitudeFinder(phase, magnitude0, vectors);
            // Example: a trial weight of 10 and an estimated response of 2 give a factor of 5, so
            // a baseline of 0.4 becomes 2.0.
            factor = calibrationWeight/magnitude;
            return Vector.PolarVector(phase, factor*magnitude0);
        }

        private static double AmplitudeFinder(double phaseImbalance, double magnitudeImbalance, List<Vector> vectors)
        {
            var results = new List<double>();
            foreach (var one in vectors)
            {
                foreach (var two in vectors)
                {
                    if (!one.Equals(two))
                    {
                        var value = (one.Magnitude*one.Magnitude - two.Magnitude*two.Magnitude)/
                                    (2*magnitudeImbalance*(Math.Cos(phaseImbalance + two.Phase) - Math.Cos(phaseImbalance + one.Phase)));
                        results.Add(Math.Abs(value));
                    }
                }
            }
            // Both orders of a pair give the same absolute value, so three vectors give up to six
            // entries. Zero and infinite values, and values above ten times the largest trial
            // magnitude, are dropped before the median is taken (the upper middle for an even
            // count).
            results.RemoveAll(a => a == 0 || double.IsInfinity(a) || (a > 10*vectors[vectors.Count - 1].Magnitude));
            if (results.Count == 0)
            {
                throw new ArithmeticException();
            }
            results.Sort();
            return results[results.Count / 2];
        }
    }
}
