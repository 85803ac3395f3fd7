/*
 * Tabulates, for 1800 equally spaced angles x across half a turn, the ratio cos(x + angle/4) /
 * cos(angle/4 − x) against the opposite pair x and x + π. A measured ratio is then resolved by
 * taking the nearest key and choosing whichever angle of its pair lies closer to a reference
 * angle.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.NoPhase
{
    public class CosineRuleLookUp
    {
        private readonly Dictionary<double, Tuple<double, double>> rMap = new Dictionary<double, Tuple<double, double>>();

        public CosineRuleLookUp(double angle)
        {
            for (int intervalIndex = 0; intervalIndex < 1800; ++intervalIndex)
            {
                // The step is π/1800; index 900 gives x = π/2, where the ratio is
                // −sin(angle/4)/sin(angle/4) = −1.
                double radian = (intervalIndex * Math.PI) / (1800.0);

                double r = Math.Cos(radian + angle / 4) / Math.Cos(angle/4 - radian);

                rMap.Add(r, new Tuple<double, double>(CheckAngle(radian), radian + Math.PI));
            }
        }

        /// <summary>
        /// Wraps into [0, 2π): 7π/2 becomes 3π/2, and −π/2 also becomes 3π/2.
        /// </summary>
        public static double CheckAngle(double angle)
        {
            while (angle >= 2 * Math.PI)
            {
                angle -= 2 * Math.PI;
            }

            while (angle < 0)
            {
                angle += 2 * Math.PI;
            }

            return angle;
        }

        public Tuple<double, double> FindNearestEntry(double r)
        {
            if (double.IsInfinity(r))
            {
                // An infinite ratio skips the table and returns a fixed pair.
                return new Tuple<double, double>(2 * Math.PI / 3, 5 * Math.PI / 3);
            }

            List<double> keys = new List<double>(rMap.Keys);
            // Scans every key; the strict less-than keeps the first of equally near keys.
            double key = double.MaxValue;
            foreach (double testKey in keys)
            {
                if (Math.Abs(testKey - r) < Math.Abs(key - r))
                {
                    key = testKey;
                }
            }

            return rMap[key];
        }

        public double Lookup(double r, double angle)
        {
            Tuple<double, double> answerInterval = FindNearestEntry(r);
            Vector three = Vector.PolarVector(angle, 1);
            // we search two intervals, find which interval has the lowest deviation to the given angle
            double rdiff1 = Math.Acos(Vector.PolarVector(answerInterval.Item1, 1).Dot(three));
            double rdiff2 = Math.Acos(Vector.PolarVector(answerInterval.Item2, 1).Dot(three));
            // Acos of the dot product of two magnitude-1 polar vectors is the angle between them,
            // so the smaller one wins; ties keep Item1.
            return rdiff1 <= rdiff2 ? answerInterval.Item1 : answerInterval.Item2;
        }
    }
}
