/*
 * Holds an immutable pair of double bounds marking a signal span, with copying, ordering by start
 * and value equality over both bounds.
 */
using System;

namespace NoiseVibrationHarshness.SignalHistory
{
    [System.Diagnostics.DebuggerDisplay("{Start}-{End}")]
    public class SignalMark : ICloneable, IComparable<SignalMark>
    {
        private readonly double start;

        private readonly double end;

        /// <summary>
        /// Stores the bounds as given; nothing checks that start does not exceed end.
        /// </summary>
        public SignalMark(double start, double end)
        {
            this.start = start;
            this.end = end;
        }

        private SignalMark(SignalMark other)
        {
            this.start = other.Start;
            this.end = other.End;
        }

        public double Start => this.start;

        public double End => this.end;

        /// <summary>
        /// Клонирование
        /// </summary>
        public object Clone()
        {
            return new SignalMark(this);
        }

        public override string ToString()
        {
            return $"Start = {Start} End = {End}";
        }

        /// <summary>
        /// Orders by Start alone, so marks sharing a Start compare as 0 whatever their End.
        /// </summary>
        public int CompareTo(SignalMark other)
        {
            return this.Start.CompareTo(other.Start);
        }

        public override bool Equals(object obj)
        {
            // A null or non-SignalMark argument fails the pattern; double.Equals treats NaN as
            // equal to NaN.
            if (obj is SignalMark signalMark
                && signalMark.Start.Equals(Start)
                && signalMark.End.Equals(End))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Mixes Start then End, the same fields Equals checks, so equal marks hash alike.
            var hashCode = -1676728671;
            hashCode = (hashCode * -1521134295) + Start.GetHashCode();
            hashCode = (hashCode * -1521134295) + End.GetHashCode();
            return hashCode;
        }
    }
}
