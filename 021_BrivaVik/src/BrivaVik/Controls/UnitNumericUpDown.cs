/*
 * A NumericUpDown that, once a Unit is assigned, formats and parses its text through that unit
 * instead of through the plain numeric formatting. Assigning a different Unit re-renders the text
 * and raises UnitChanged. On validation, typed text goes through the unit's Parse, is clamped to
 * Minimum and Maximum, and is written back through the unit's ToString. With no unit, every
 * override defers to the base NumericUpDown behaviour.
 */
using System;
using System.Windows.Forms;
using BrivaVik.Units;

namespace BrivaVik.Controls
{
    public class UnitNumericUpDown : NumericUpDown
    {
        private UnitBase _unit;
        private EventHandler _unitChanged;

        public UnitBase Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                // Assigning the same reference again does nothing, so no re-render and no event.
                if (_unit != value)
                {
                    _unit = value;
                    OnUnitChanged();
                }
            }
        }

        protected override void OnTextBoxKeyPress(
            object source, KeyPressEventArgs e)
        {
            // With a unit set, the base key filtering is skipped, so characters other than digits,
            // such as unit suffixes, can be typed.
            if (_unit != null) return;
            base.OnTextBoxKeyPress(source, e);
        }

        /// <summary>
        /// Clamps to the control's range; with Minimum 0 and Maximum 100, 150 becomes 100 and -5
        /// becomes 0.
        /// </summary>
        protected decimal Constrain(decimal value)
        {
            if (value < base.Minimum) value = base.Minimum;
            if (value > base.Maximum) value = base.Maximum;
            return value;
        }

        protected override void ValidateEditText()
        {
            ParseEditText();
            UpdateEditText();
        }

        protected void ParseEditText()
        {
            if (_unit != null)
            {
                try
                {
                    // If the text cannot be parsed or converted, Value keeps its previous amount,
                    // and UpdateEditText then rewrites the text from that amount.
                    Value = Constrain(Convert.ToDecimal(
                        _unit.Parse(Text).Value));
                }
                catch
                {
                }
                // Cleared so that UpdateEditText does not parse the same text a second time.
                UserEdit = false;
            }
            else
            {
                base.ParseEditText();
            }
        }

        protected override void UpdateEditText()
        {
            if (_unit != null)
            {
                // Pending typed text is parsed first, so the old Value does not overwrite it.
                if (UserEdit) ParseEditText();
                // Marks the following Text write as programmatic, so the text-changed handling
                // does not flag it as a user edit.
                ChangingText = true;
                Text = _unit.ToString((double)Value);
            }
            else
            {
                base.UpdateEditText();
            }
        }

        protected void OnUnitChanged()
        {
            UpdateEditText();
            if (_unitChanged != null)
            {
                // Handlers receive null rather than EventArgs.Empty.
                _unitChanged(this, null);
            }
        }

        public event EventHandler UnitChanged
        {
            add { _unitChanged += value; }
            remove { _unitChanged -= value; }
        }
    }
}
