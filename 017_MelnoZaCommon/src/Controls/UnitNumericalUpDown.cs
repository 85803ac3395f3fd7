using System;
using BrivaVik.Units;
using System.Windows.Forms;
using Velbebex.Automotive.DSP;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Subclass of NumericalUpDown with SI#'s extended units.
    /// The name is chosen to distinguish it from the standard DotNet control NumericUpDown
    /// </summary>
    public class UnitNumericalUpDown : NumericUpDown
    {
        /// <summary>
        /// Defaults to UnitRate until DisplayUnit is set.
        /// </summary>
        private SIDerivedUnit unit = new UnitRate();

        /// <summary>
        /// Get/set display unit, "16.5 MB/s"
        /// </summary>
        public SIDerivedUnit DisplayUnit
        {
            get { return unit; }
            set { unit = value; }
        }

        protected override void UpdateEditText()
        {
            // The shared unit object is mutated, so the assigned DisplayUnit instance also carries
            // the current value.
            unit.Value = Convert.ToDouble(Value);
            Text = unit.ToString();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Text is parsed in the unit's base, so an entry with another prefix still yields a
            // value in consistent units.
            var newUnit = unit.Base.Parse(Text);

            var newValue = newUnit.Value;
            decimal val = new decimal();

            bool overflow = false;
            try
            {
                val = System.Convert.ToDecimal(newValue);
            }
            catch (OverflowException)
            {
                overflow = true;
            }

            // Out of range or overflowing entries keep the old Value.
            if (overflow == false && val >= Minimum && val <= Maximum)
            {
                Value = val;
            }
            base.OnLostFocus(e);
        }
    }
}
