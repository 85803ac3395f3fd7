using System;
using Velbebex.Automotive.DSP;
using static Velbebex.Automotive.DSP.Order;
using NorleFen.Formatting;
using BrivaVik.Units;

namespace MelnoZa.Common
{
    /// <summary>
    /// This class contains the algorithm for converting a computed value (at full float precision) into a value which is better suited
    /// for display to the user.
    /// </summary>
    public static class NumericFormatter
    {
        public static string FormatValue(Unit value) => GetUnitFormat(value.Base).String(value);
        public static string DifferenceString(Unit value1, Unit value2)
        {
            // Both values must share one unit base, otherwise this throws.
            if (value1.Base != value2.Base)
                throw new Exception("Cannot format the difference between two values in different units.");

            return GetUnitFormat(value1.Base).FormatDifference(value1, value2);
        }
        public static string MultipleString(Unit value, int multiple) => GetUnitFormat(value.Base).FormatMultiple(value, multiple);

        /// <summary>
        /// Returns the value and format string to be used for a Unit shown to the given significant figures with an SI prefix.
        /// </summary>
        /// <returns></returns>
        private static UnitFormat GetTwoDpFormat(int sf)
        {
            return new UnitFormat(
                (unit) =>
                {
                    // A null prefix leaves the value unrounded and is shown as "-" followed by the
                    // symbol.
                    SIPrefix prefix = SIUnit.GetPrefix(unit.Value);

                    if (prefix == null)
                        return unit.Value;
                    // Scales into the prefix range, rounds there and scales back. For example,
                    // 0.0123456 with milli and 3 sf gives 12.3, then 0.0123.
                    return NumericFormatting.ValueToSignificantFigures(unit.Value * prefix.InvScale, sf) / prefix.InvScale;
                },
                (unit) =>
                {
                    SIPrefix prefix = SIUnit.GetPrefix(unit.Value);

                    if (prefix == null)
                        return string.Format("- {0}", unit.Base.Symbol);
                    return string.Format("{0} {1}{2}", NumericFormatting.FormatSignificantFigures(unit.Value * prefix.InvScale, sf),
                                         prefix.ShortPrefix, unit.Base.Symbol);
                });
        }

        /// <summary>
        /// Returns the value and format string to be used for a Unit shown to the given significant figures.
        /// </summary>
        /// <returns></returns>
        private static UnitFormat GetThreeSfFormat(int sf)
        {
            return new UnitFormat(
                (unit => NumericFormatting.ValueToSignificantFigures(unit.Value, sf)),
                (unit => NumericFormatting.FormatSignificantFigures(unit.Value, sf) + " " + unit.Base.Symbol));
        }

        /// <summary>
        /// Returns the value and format string to be used for a Unit shown to the given decimal places.
        /// </summary>
        /// <returns></returns>
        private static UnitFormat GetZeroDpFormat(int dp)
        {
            return new UnitFormat(
                (unit => NumericFormatting.ValueToDecimalPlaces(unit.Value, dp)),
                (unit => NumericFormatting.FormatDecimalPlaces(unit.Value, dp) + " " + unit.Base.Symbol));
        }

        /// <summary>
        /// Returns the correct Numeric Style Format for a specific Unit Base
        /// </summary>
        /// <param name="baseUnit"></param>
        /// <returns></returns>
        private static UnitFormat GetUnitFormat(UnitBase baseUnit)
        {
            // The order of the checks matters: the first match wins, and anything unmatched gets 3
            // significant figures with an SI prefix.
            if (baseUnit.IsSoundPressure() || baseUnit is GForceDecibelBase)
                return GetZeroDpFormat(1);
            else if (baseUnit is OrderBase)
                return GetZeroDpFormat(2);
            else if (baseUnit is FrequencyRpm || baseUnit is FrequencyCpm)
                return GetZeroDpFormat(0);
            else if (baseUnit is PercentageBase)
                return GetPercentageFormat();
            else if (baseUnit is SiAccelerationBase)
                return GetThreeSfFormat(3);
            else
                return GetTwoDpFormat(3);
        }
        private static UnitFormat GetPercentageFormat()
        {
            return new UnitFormat(
                (unit) => NumericFormatting.ValueToDecimalPlaces(unit.Value * 100.0, 0),
                (unit) => NumericFormatting.FormatDecimalPlaces(unit.Value * 100.0, 0) + unit.Base.Symbol);
        }
    }
}
