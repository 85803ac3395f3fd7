/*
 * Builds a sorted table of the nut stacks that can be formed from the available weights, and looks
 * up the heaviest stack that does not exceed a wanted mass. The constructor enumerates stacks of
 * one up to numPermutations nuts. It keeps one stack per distinct total and sorts them by total,
 * so GetCloseValue can binary-search on totals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PropshaftBalancing.WeightPlacement
{
    public class Weights
    {
        #region Weights

        /// <summary>
        /// Tolerance in grams for treating two totals, or a weight and 0.5, as equal.
        /// </summary>
        private const double hundredthOfAGram = 0.001;

        private readonly WeightCombination[] _combinations;
        private readonly IList<double> _availableWeights;

        public Weights(double[] availableWeights, int numPermutations)
        {
            _availableWeights = availableWeights;
            _combinations = Getcombinations(availableWeights, numPermutations);
        }

        public IList<double> AvailableWeights => _availableWeights;

        /// <summary>
        /// Example with totals 2, 4 and 6: a value of 4 returns that stack exactly, 5 returns the 4
        /// stack, 9 returns the 6 stack, and 1 returns an empty array because it is below the
        /// lightest stack.
        /// </summary>
        public double[] GetCloseValue(double value)
        {
            var wp = new WeightCombination(value);
            int result = Array.BinarySearch(_combinations, wp);
            if (result >= 0) {
                return _combinations[result].Elements;
            }
            // The complement of a negative BinarySearch result is the index of the first larger
            // total, so the entry before it holds the largest total below the value.
            result = ~result;
            if (result >= _combinations.Length) {
                return _combinations[_combinations.Length - 1].Elements;
            }
            WeightCombination combination = result == 0 
                ? new WeightCombination() 
                : _combinations[result - 1];
            return combination.Elements;
        }

        private static WeightCombination[] Getcombinations(double[] avaliableWeights, int maxStack)
        {
            var output = new List<WeightCombination>();
            // Sizes are added from the smallest up, so when two stacks share a total the one with
            // fewer nuts is kept.
            for (var num = 0; num < maxStack; num++) {
                foreach (var comb in GetCombinationsOfSize(avaliableWeights, num + 1)) {
                    if (comb != null && !compare(output, comb.Total)) {
                        output.Add(comb);
                    }
                }
            }
            output.Sort();
            return output.ToArray();
        }
            
        private static bool compare(IEnumerable<WeightCombination> A, double B)
        {
            foreach (var a in A) {
                if (Math.Abs(a.Total - B) < hundredthOfAGram) {
                    return true;
                }
            }
            return false;			
        }

        private static IEnumerable<double> Getfromstack(IEnumerable<double> stack, int start)
        {			
            int idx = 0;			
            foreach (var item in stack) {
                if (++idx <= start) {
                    continue;
                }
                yield return item;
            }			
        }

        /// <summary>
        /// If pts is absent or every element is 0.5, pts are dropped and number stands alone. If
        /// number is then also 0.5, null is returned, and callers skip it.
        /// </summary>
        private static WeightCombination Addpoints(double number, IEnumerable<double> pts = null)
        {
            if (pts != null) {
                foreach (double val in pts) {
                    if (Math.Abs(val - 0.5) > hundredthOfAGram) {
                        return new WeightCombination(pts, number);
                    }
                }
            }
            if (Math.Abs(number - 0.5) > hundredthOfAGram) {
                return new WeightCombination(number);
            }
            return null;
        }

        /// <summary>
        /// Each recursion draws from the list starting at the current item, so a value may repeat:
        /// from [1, 2] with size 2 it yields {1,1}, {1,2} and {2,2}.
        /// </summary>
        private static IEnumerable<WeightCombination> GetCombinationsOfSize(IEnumerable<double> aw, int size)
        {
            if (aw == null) {
                yield break;
            }
            int start = 0;
            foreach (double number in aw) {
                if (size == 0) {
                    yield break;
                }
                if (size == 1) {
                    yield return Addpoints(number);
                }
                foreach (WeightCombination pts in GetCombinationsOfSize(Getfromstack(aw, start), size - 1)) {
                    if (pts != null) {
                        yield return Addpoints(number, pts.Elements);
                    }
                }
                start++;
            }
        }

        [DebuggerDisplay("{Elements} ({Total}g)")]
        private class WeightCombination : IComparable<WeightCombination>
        {
            private readonly double[] _combination;
            private readonly double _total;

            public WeightCombination(double number) : this(null, number) {}

            /// <summary>
            /// Elements are sorted and Total is their sum; with no arguments the combination is
            /// empty with a total of 0.
            /// </summary>
            public WeightCombination(IEnumerable<double> combination = null, double? number = null)
            {
                var combinations = new List<double>();
                if (combination != null) {
                    combinations.AddRange(combination);
                }
                if (number != null) {
                    combinations.Add(number.Value);
                }
                combinations.Sort();
                _combination = combinations.ToArray();
                foreach (double pt in Elements) {
                    _total = Total + pt;
                }
            }

            public double[] Elements => _combination;

            public double Total => _total;

            public static double operator -(WeightCombination other, WeightCombination tother)
            {
                return other.Total - tother.Total;
            }

            /// <summary>
            /// Ordering is by total only, which is what the sort and the binary search rely on.
            /// </summary>
            public int CompareTo(WeightCombination other)
            {
                return Total.CompareTo(other.Total);
            }
        }

        #endregion
    }
}
