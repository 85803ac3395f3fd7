using Velbebex.Automotive.Properties;
using System;

namespace Velbebex.Automotive.AutomotiveUnits
{
    /// <summary>
    /// String and integer representaion of gear
    /// </summary>
    public class UnitGear : AutoUnit
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitGear"/> class.
        /// </summary>
        public UnitGear() : base(0.0, DisplayUnit)
        {
        }

        #endregion

        #region Static

        /// <summary>
        /// The displayed unit label of a gear.
        /// </summary>
        public static readonly string DisplayUnit = Resources.UnitGear;

        #endregion

        #region Methods

        /// <summary>
        /// <see cref="AutoUnit.ToString(double)"/>
        /// </summary>
        /// <param name="value"><see cref="AutoUnit.ToString(double)"/></param>
        public override string ToString(double value)
        {
            return DisplayString(value, DisplayUnit);
        }

        #endregion
    }
}
