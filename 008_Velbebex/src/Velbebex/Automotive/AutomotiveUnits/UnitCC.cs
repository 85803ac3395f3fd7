using System;

namespace Velbebex.Automotive.AutomotiveUnits
{
    /// <summary>
    /// CC
    /// </summary>
    public class UnitCC : AutoUnit
    {
        #region String

        /// <summary>
        /// This is the same text passed to the base class, so both ToString overloads show the same
        /// unit.
        /// </summary>
        private const string Display = "CC";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitCC"/> class.
        /// </summary>
        public UnitCC() : base(0.0, Display)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Values the string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value with its unit symbol.</returns>
        public override string ToString(double value)
        {
            return DisplayString(value, Display);
        }

        #endregion
    }
}
