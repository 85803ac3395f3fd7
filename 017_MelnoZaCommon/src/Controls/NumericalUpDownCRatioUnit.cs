/*
 * A NumericUpDown that shows its value through an AutoUnit, by default a UnitCR, instead of
 * through the base control's text. Each Value change, including the up and down buttons, copies
 * the value into the unit and displays unit.ToString(). Pressing Enter strips a colon followed by
 * a single digit from the text and parses the rest. The result goes into the unit and the text,
 * not into Value.
 */
using System;
using Velbebex.Automotive;
using Velbebex.Automotive.AutomotiveUnits;

namespace MelnoZa.Common.Controls
{
    public class NumericalUpDownCRatioUnit : System.Windows.Forms.NumericUpDown
    {
        AutoUnit unit = new UnitCR();

        public AutoUnit DisplayUnit
        {
            set { unit = value; }
        }
    
        public override void UpButton()
        {
            base.UpButton();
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
        /// Left empty so the base class never overwrites the unit-formatted text.
        /// </summary>
        protected override void UpdateEditText()
        {
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            unit.Value = Convert.ToDouble(Value);
            Text = unit.ToString();
        }

        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.KeyChar == '\r')
            {                
                double parsed;
                // The pattern removes a colon plus one digit, so "10.5:1" becomes "10.5" and
                // parses as 10.5.
                if (double.TryParse(System.Text.RegularExpressions.Regex.Replace(Text, @"[:][0-9]", String.Empty), out parsed))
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
