using System;
using BrivaVik.Units;

namespace MelnoZa.Common
{
    /// <summary>
    /// Provides functions to format <see cref="Unit"/> instances to strings and doubles.
    /// </summary>
    public class UnitFormat : IUnitFormat
    {
        /// <summary>
        /// Converts a unit to the number used for arithmetic; FormatDifference and FormatMultiple
        /// both compute through it before turning the result back into a unit.
        /// </summary>
        private readonly Func<Unit, double> _ValueFormat;

        /// <summary>
        /// Renders a unit as text. It is applied to the result unit, not to the inputs.
        /// </summary>
        private readonly Func<Unit, string> _StringFormat;

        /// <summary>
        /// Initializes new instance of <see cref="UnitFormat"/> class.
        /// </summary>
        /// <param name="valueFormat"> 
        /// Converts units to values using a specific format.
        /// </param>
        /// <param name="stringFormat">
        /// Converts units to string using a specific format.
        /// </param>
        public UnitFormat(Func<Unit, double> valueFormat, Func<Unit, string> stringFormat)
        {
            // Neither delegate is checked for null here, so a null one only fails when Value or
            // String is first called.
            _ValueFormat = valueFormat;
            _StringFormat = stringFormat;
        }

        /// <summary>
        /// Returns the value of the given <paramref name="unit"/> using a specific format.
        /// </summary>
        /// <param name="unit">The unit to format.</param>
        /// <returns>The formatted value.</returns>
        public double Value(Unit unit)
        {
            return _ValueFormat(unit);
        }

        /// <summary>
        /// Returns the string element of the given <paramref name="unit"/>
        /// using a specific format.
        /// </summary>
        /// <param name="unit">The unit to format.</param>
        /// <returns>The formatted string.</returns>
        public string String(Unit unit)
        {
            return _StringFormat(unit);
        }

        /// <summary>
        /// Returns the absoluted difference of two value converted to strings using a specific format.
        /// </summary>
        /// <param name="value1">One of the values.</param>
        /// <param name="value2">The other value.</param>
        /// <returns>The absoluted difference of the two values.</returns>
        public string FormatDifference(Unit value1, Unit value2)
        {
            // Both values go through the same value format, so the difference is taken in that
            // format's scale. For example, values 12.5 and 20 give a delta of 7.5, whichever order
            // the arguments come in.
            var delta = Math.Abs(Value(value1) - Value(value2));
            // The result unit is built from value1's Base, so value2 only contributes its number.
            return String(value1.Base.Create(delta));
        }

        /// <summary>
        /// Returns the <paramref name="value"/> converted to string multiplied by <paramref name="n"/> 
        /// using a specific format.
        /// </summary>
        /// <param name="value">The value to multiply.</param>
        /// <param name="n">The factor to multiply the value by.</param>
        /// <returns>The multiplied value formatted to string.</returns>
        public string FormatMultiple(Unit value, int n)
        {
            // With n = 3 and a value of 2.5 this gives 7.5. A negative or zero n is passed through
            // unchanged.
            return String(value.Base.Create(Value(value) * n));
        }
    }
}
