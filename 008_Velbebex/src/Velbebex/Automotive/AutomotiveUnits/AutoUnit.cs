using System;

namespace Velbebex.Automotive.AutomotiveUnits
{
    /// <summary>
    /// Represents a measurement with the unit base defind as the derived class
    /// </summary>
    public abstract class AutoUnit
    {
        #region Fields

        /// <summary>
        /// Displayed Unit
        /// </summary>
        private readonly string unit;

        /// <summary>
        /// The Value
        /// </summary>
        private double value;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoUnit"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit.</param>
        protected AutoUnit(double value, string unit)
        {
            Value = value;
            this.unit = unit;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Value in Units
        /// </summary>
        public double Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Unit symbol for the derived class
        /// </summary>
        public string Unit
        {
            get
            {
                return unit;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// String version of class and value
        /// </summary>
        /// <returns>The value with its unit symbol.</returns>
        public override string ToString()
        {
            return DisplayString(Value, Unit);
        }

        /// <summary>
        /// Value as a string with the unit symbol of the unit represented
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value with its unit symbol.</returns>
        public virtual string ToString(double value)
        {
            return DisplayString(value, Unit);
        }

        /// <summary>
        /// Gets the display string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="displayUnit">The display unit.</param>
        /// <returns>The value with the display unit.</returns>
        protected static string DisplayString(double value, string displayUnit)
        {
            // Shows at most one decimal place, with no trailing zero. For example, 12.34 gives
            // "12.3 CC" and 12.0 gives "12 CC".
            return string.Format("{0:0.#} {1}", value, displayUnit);
        }

        #endregion
    }
}
