using System;

namespace Velbebex.Common
{
    /// <summary>
    /// A number in a unit, shown in engineering form: scaled to the SI prefix that puts it
    /// between 1 and 1000 (when the unit uses prefixes), e.g. 0.0052 Ohms as "5.20 mΩ".
    /// </summary>
    public class EngineeringNumber
    {
        private static readonly string[] Prefixes = { "p", "n", "\u00B5", "m", "", "k", "M", "G" };
        private const int NoPrefixIndex = 4;

        public EngineeringNumber(float value, EngineeringUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public float Value { get; }
        public EngineeringUnit Unit { get; }

        /// <summary>The number with <paramref name="decimalPlaces"/> decimals after scaling, a space, the prefix and the unit's symbol.</summary>
        public string ToString(int decimalPlaces)
        {
            double value = Scale(scaled => decimalPlaces, out string prefix, out _);
            return value.ToString("F" + decimalPlaces) + " " + prefix + Unit.Symbol;
        }

        /// <summary>
        /// The number scaled to the SI prefix that puts it between 1 and 1000 as it is shown (when the unit uses
        /// prefixes), with that <paramref name="prefix"/> and the <paramref name="decimals"/> it is shown with:
        /// <paramref name="decimalsFor"/> of the scaled value.
        /// </summary>
        protected double Scale(Func<double, int> decimalsFor, out string prefix, out int decimals)
        {
            double value = Value;
            int index = NoPrefixIndex;
            if (Unit != null && Unit.UsePrefixes && value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
            {
                int thousands = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3);
                index = Math.Max(0, Math.Min(Prefixes.Length - 1, NoPrefixIndex + thousands));
                value /= Math.Pow(1000, index - NoPrefixIndex);
                // Rounding can reach the next prefix, e.g. 999.7 mV with no decimals shows as 1 V.
                if (Math.Abs(Math.Round(value, decimalsFor(value))) >= 1000 && index < Prefixes.Length - 1)
                {
                    value /= 1000;
                    index++;
                }
            }
            prefix = Prefixes[index];
            decimals = decimalsFor(value);
            return value;
        }

        public override string ToString()
        {
            return ToString(2);
        }
    }
}
