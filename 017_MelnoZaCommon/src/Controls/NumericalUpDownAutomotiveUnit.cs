/*
 * A NumericUpDown whose text is produced by an AutoUnit object instead of by the base control.
 * Each Value change, including the up and down buttons, copies the value into the unit and shows
 * the unit's ToString(). On losing focus, the typed text, with the unit's suffix removed, is
 * parsed back into Value. Pressing Enter only reformats the text through the unit.
 */
using System;
using Velbebex.Automotive;
using Velbebex.Automotive.AutomotiveUnits;

namespace MelnoZa.Common.Controls
{
    public class NumericalUpDownAutomotiveUnit : System.Windows.Forms.NumericUpDown
    {
        /// <summary>
        /// DisplayUnit can replace this default unit; there is no getter.
        /// </summary>
        AutoUnit unit = new UnitCC();

        public AutoUnit DisplayUnit
        {
            set { unit = value; }
        }
    
        public override void UpButton()
        {
            base.UpButton();
            // Runs after base.UpButton so the unit gets the already-incremented Value.
            unit.Value = Convert.ToDouble(Value);
            Text = unit.ToString();
        }

        public override void DownButton()
        {
            base.DownButton();
            unit.Value = Convert.ToDouble(Value);
            Text = unit.ToString();
        }
        
        /// <summary>
        /// Left empty so the base class never overwrites the unit-formatted text; only the
        /// overrides here set Text.
        /// </summary>
        protected override void UpdateEditText()
        {
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // Removes the unit's suffix text, such as "cc" when unit.Unit is "cc", leaving " 1500
            // " from "1500 cc". Convert.ToDecimal then tolerates the leftover spaces.
            string value = Text.Replace(unit.Unit, string.Empty);

            bool parseErr = false;
            decimal v = 0;
            try
            {
                v = Convert.ToDecimal(value);
            }
            catch (OverflowException)
            {
                parseErr = true;
            }
            catch (FormatException)
            {
                parseErr = true;
            }

            // Text that fails to parse or lies outside Minimum..Maximum leaves Value as it was.
            if (!parseErr && v >= Minimum && v <= Maximum)
            {
                Value = v;
            }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            // The base call raises ValueChanged before the text is refreshed from the unit.
            base.OnValueChanged(e);

            unit.Value = Convert.ToDouble(Value);
            Text = unit.ToString();
        }

        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.KeyChar == '\r')
            {                
                // Keeps digits and the decimal separator, so "1500 cc" gives 1500. Enter updates the
                // shown text, not Value.
                double parsed;
                string separator = System.Text.RegularExpressions.Regex.Escape(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                if (double.TryParse(System.Text.RegularExpressions.Regex.Replace(Text, @"[^0-9" + separator + "]", String.Empty), out parsed))
                {
                    unit.Value = parsed;
                    Text = unit.Value.ToString();               
                    // Overwrites the line above, so the text ends up as the unit's own formatted
                    // string.
                    Text = unit.ToString();
                }
            }
        }
    }
}
