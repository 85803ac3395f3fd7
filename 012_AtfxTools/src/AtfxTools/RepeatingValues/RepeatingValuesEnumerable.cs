namespace AtfxTools.RepeatingValues
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// One run: Value repeated RepetitionCount times in a row. Instances are replaced rather than
    /// modified because the struct is read-only.
    /// </summary>
    public readonly struct RepeatingValue<T>
    {
        public RepeatingValue(T value, int repetitionCount)
        {
            this.Value = value;
            this.RepetitionCount = repetitionCount;
        }

        public T Value { get; }

        public int RepetitionCount { get; }
    }

    /// <summary>
    /// This is a custom collection that stores consecutive identical values once,
    /// together with their repetition count.
    /// It is intended for producing ATFX files that have a manageable size.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class RepeatingValuesEnumerable<T> : IEnumerable<T>
    {
        private readonly List<RepeatingValue<T>> repeatingValues = new List<RepeatingValue<T>>();

        /// <summary>
        /// Counts logical items, including repeats, not stored runs; three adds of 5 then one of 7
        /// give Count 4 and two runs.
        /// </summary>
        public int Count { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator reads the live list, so adding during enumeration changes what it
            // yields.
            return new RepeatingValuesEnumerator<T>(this.repeatingValues);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Add a value and, if the new value is identical to the last one,
        /// increment RepetitionCount.
        /// </summary>
        /// <param name="newValue">New value.</param>
        public void Add(T newValue)
        {
            int lastRepeatingValueIndex = this.repeatingValues.Count - 1;
            if (lastRepeatingValueIndex == -1)
            {
                this.AddNewRepeatingValueToList(newValue);
                this.Count++;
                return;
            }

            RepeatingValue<T> lastRepeatingValue = this.repeatingValues[lastRepeatingValueIndex];

            if (AreValuesEqual(lastRepeatingValue.Value, newValue))
            {
                // Stores the new value rather than the old one; the two compare equal, so either
                // is acceptable.
                this.repeatingValues[lastRepeatingValueIndex] = new RepeatingValue<T>(newValue, lastRepeatingValue.RepetitionCount + 1);
            }
            else
            {
                this.AddNewRepeatingValueToList(newValue);
            }

            this.Count++;
        }

        /// <summary>
        /// Replaces the last added value. If the replacement value is identical to the
        /// last added value, this method will do nothing.
        /// Otherwise the repetition count of the last value will be reduced by 1. If its
        /// repetition count reaches 0, it will be removed altogether prior to adding the
        /// replacement value, so that the last added value is identical to the replacement
        /// value and its repetition count is 1.
        /// </summary>
        /// <param name="replacementValue">Replacement value.</param>
        public void ReplaceLastValue(T replacementValue)
        {
            int count = this.repeatingValues.Count;
            if (count == 0)
            {
                throw new InvalidOperationException("Cannot replace last value - no values have been added yet.");
            }

            int lastRepeatingValueIndex = count - 1;
            RepeatingValue<T> lastRepeatingValue = this.repeatingValues[lastRepeatingValueIndex];

            // Equal values leave the runs unchanged, so 5,5 with replacement 5 stays one run of
            // count 2.
            if (AreValuesEqual(lastRepeatingValue.Value, replacementValue))
            {
                return;
            }

            // Example: runs [5×3], replace with 7 gives [5×2, 7×1]; runs [4×1, 5×1] give [4×1,
            // 7×1]. The new value always starts its own run even if it equals the preceding run's
            // value.
            int newRepetitionCount = lastRepeatingValue.RepetitionCount - 1;
            if (newRepetitionCount < 1)
            {
                this.repeatingValues.RemoveAt(lastRepeatingValueIndex);
            }
            else
            {
                this.repeatingValues[lastRepeatingValueIndex] = new RepeatingValue<T>(lastRepeatingValue.Value, newRepetitionCount);
            }

            // Count is not changed here because one item is swapped for another.
            this.AddNewRepeatingValueToList(replacementValue);
        }

        /// <summary>
        /// Treats two nulls as equal and guards the null receiver before calling Equals.
        /// </summary>
        private static bool AreValuesEqual(T a, T b)
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        private void AddNewRepeatingValueToList(T a)
        {
            RepeatingValue<T> repeatingValue = new RepeatingValue<T>(a, 1);
            this.repeatingValues.Add(repeatingValue);
        }
    }

    /// <summary>
    /// Expands the stored runs back into the full sequence, yielding each Value RepetitionCount
    /// times.
    /// </summary>
    public sealed class RepeatingValuesEnumerator<T> : IEnumerator<T>
    {
        private readonly List<RepeatingValue<T>> repeatingValues;
        private int repeatingValuesIndex;
        private int valueIterationCount;
        private T current;

        public RepeatingValuesEnumerator(List<RepeatingValue<T>> repeatingValues)
        {
            this.repeatingValues = repeatingValues;
            this.Reset();
        }

        public T Current
        {
            get => this.current;
            private set => this.current = value;
        }

        object IEnumerator.Current => this.Current;

        public void Dispose()
        {
        }

        public void Reset()
        {
            // -1 so the first MoveNext advances to run 0.
            this.repeatingValuesIndex = -1;
            this.valueIterationCount = 0;
            this.Current = default(T);
        }

        public bool MoveNext()
        {
            while (true)
            {
                // Still inside the current run, so yield its value again without advancing.
                if (this.valueIterationCount > 0)
                {
                    this.Current = this.repeatingValues[this.repeatingValuesIndex].Value;
                    this.valueIterationCount--;
                    return true;
                }

                this.repeatingValuesIndex++;
                if (this.repeatingValuesIndex >= this.repeatingValues.Count)
                {
                    return false;
                }

                // Loops back to yield from this run; a run with count 0 would be skipped by the
                // loop.
                this.valueIterationCount = this.repeatingValues[this.repeatingValuesIndex].RepetitionCount;
            }
        }
    }
}
