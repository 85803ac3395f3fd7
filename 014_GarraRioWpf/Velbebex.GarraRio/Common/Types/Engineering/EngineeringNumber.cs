using System;
using System.Globalization;

namespace Velbebex.Common.Types.Engineering
{
    /// <summary>
    /// GarraRio's engineering number: the tree's number in a unit (<see cref="Velbebex.Common.EngineeringNumber"/>),
    /// shown to a number of significant figures.
    /// </summary>
    public class EngineeringNumber : Velbebex.Common.EngineeringNumber
    {
        private static readonly string[] Prefixes = { "p", "n", "\u00B5", "m", "", "k", "M", "G" };

        public EngineeringNumber(float value, Velbebex.Common.EngineeringUnit unit)
            : base(value, unit)
        {
        }

        /// <summary>
        /// The number scaled to its SI prefix with <paramref name="significantFigures"/> significant
        /// figures, e.g. 0.012345 V to 3 figures as "12.3 mV".
        /// </summary>
        /// <param name="showUnit">Whether the prefix and unit follow the number.</param>
        /// <param name="useThousandSeparator">Whether digits are grouped in thousands.</param>
        public string ToString(int significantFigures, bool showUnit, bool useThousandSeparator)
        {
            double value = Scale(scaled => Math.Max(0, significantFigures - IntegerDigits(scaled)), out string prefix, out int decimals);
            string number = value.ToString((useThousandSeparator ? "N" : "F") + decimals, CultureInfo.CurrentCulture);
            return showUnit && Unit != null ? number + " " + prefix + Unit.Symbol : number;
        }

        private static int IntegerDigits(double value) =>
            value == 0 || double.IsNaN(value) || double.IsInfinity(value) ? 1 : Math.Max(1, (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1);

        /// <summary>
        /// The power of ten of the number's SI prefix (e.g. -3 for 12 ms, 0 for 5 s, 3 for 20 kS);
        /// numbers with the same magnitude share a prefix. The logarithm is rounded within a float's precision, so
        /// that 1 µs, held as 0.99999997e-6, is of the magnitude -6.
        /// </summary>
        public int EngineeringMagnitude =>
            Value == 0 || double.IsNaN(Value) || double.IsInfinity(Value) ? 0 : (int)Math.Floor(Math.Round(Math.Log10(Math.Abs(Value)), 6) / 3) * 3;

        /// <summary>
        /// The key of the number's prefixed unit among the program's strings, e.g. "ms"; the key is
        /// the unit's own text when the program holds no translation.
        /// </summary>
        public string GetUnitResourceString()
        {
            int index = (Unit?.UsePrefixes ?? false) ? Math.Max(0, Math.Min(Prefixes.Length - 1, 4 + EngineeringMagnitude / 3)) : 4;
            return Prefixes[index] + Unit?.Symbol;
        }
    }

    /// <summary>
    /// A range of values.
    /// </summary>
    public interface IRange<out T>
    {
        T Min { get; }

        T Max { get; }

        /// <summary>
        /// The smallest step the range is set in; null when any step will do.
        /// </summary>
        T SmallestAbsolute { get; }
    }
}

namespace Velbebex.Common.Types.Ranges
{
    using Velbebex.Common.Types.Engineering;

    /// <summary>
    /// A range from <see cref="Min"/> to <see cref="Max"/>.
    /// </summary>
    public class Range<T> : IRange<T>
    {
        public Range(T min, T max, T smallestAbsolute = default)
        {
            Min = min;
            Max = max;
            SmallestAbsolute = smallestAbsolute;
        }

        public T Min { get; }

        public T Max { get; }

        public T SmallestAbsolute { get; }
    }
}

namespace Velbebex.Helpers.Extensions.Engineering
{
    using System;
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Common.Types.Ranges;

    /// <summary>
    /// Engineering numbers as text and as resource keys.
    /// </summary>
    public static class EngineeringNumberExtension
    {
        /// <summary>
        /// The key of the number's unit among the program's strings, e.g. "Unit_Volts".
        /// </summary>
        public static string ToResourceString(this EngineeringNumber number, string prefix) => prefix + number.Unit?.Name;

        /// <summary>
        /// The number with its prefix and unit to <paramref name="significantFigures"/> figures.
        /// </summary>
        public static string ToResourceString(this EngineeringNumber number, int significantFigures, bool useThousandSeparator) =>
            number.ToString(significantFigures, true, useThousandSeparator);

        /// <summary>
        /// The number with its prefix and unit to the usual three significant figures (e.g. "1.25 kHz").
        /// </summary>
        public static string ToResourceString(this EngineeringNumber number) => number.ToResourceString(3, false);

        /// <summary>
        /// The range as "min to max".
        /// </summary>
        public static string ToResourceString(this Range<EngineeringNumber> range, int significantFigures, bool useThousandSeparator) =>
            range.Min == null || range.Max == null
                ? null
                : range.Min.ToResourceString(significantFigures, useThousandSeparator) + " - " + range.Max.ToResourceString(significantFigures, useThousandSeparator);

        /// <summary>
        /// The place, in a 1-2-5 series counted from its prefix (1, 2, 5, 10, 20, 50, 100, 200, 500),
        /// of the first number of <paramref name="numbers"/> (e.g. 20 ms gives 4); 0 for no numbers.
        /// </summary>
        public static int Return125Index(this System.Collections.Generic.List<EngineeringNumber> numbers)
        {
            if (numbers.Count == 0 || numbers[0].Value <= 0)
            {
                return 0;
            }

            return (int)Velbebex.Services.Engineering.OneTwoFiveScaler.ScaleValueToIndex(numbers[0].Value / Math.Pow(10, numbers[0].EngineeringMagnitude));
        }

        /// <summary>
        /// The number without its unit, to <paramref name="significantFigures"/> figures (at least its whole digits).
        /// </summary>
        public static string GetValueString(this EngineeringNumber number, int significantFigures) => number.ToString(significantFigures, false, false);
    }
}
