using System;

namespace Velbebex.Automotive.AutomotiveUnits
{
    /// <summary>
    /// Compression ratio
    /// </summary>
    public class UnitCR : AutoUnit
    {
        #region String

        /// <summary>
        /// Shown after the value as a ratio, so 10.5 shows as "10.5 :1".
        /// </summary>
        private const string Display = ":1";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitCR"/> class.
        /// </summary>
        public UnitCR() : base(0.0, Display)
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
