/*
 * A NumericUpDown whose shown text is built from a composite format string, with {0} standing for
 * the number; a null Format falls back to "{0}". For example, Format "{0} V" with Value 12.3 shows
 * "12.3 V". Typed text is read back by keeping only digits, '.' and '-', so a value shown with its
 * unit still parses.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public class NumericFormatUpDown : NumericUpDown
    {
        private string _format;
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public override void UpButton()
        {
            // The text is set to the incremented value before base.UpButton changes Value itself.
            Text = string.Format(Format ?? "{0}", (Value + Increment));
            base.UpButton();
        }

        public override void DownButton()
        {
            Text = string.Format(Format ?? "{0}", (Value - Increment));
            base.DownButton();
        }

        protected override void OnValueChanged(EventArgs e)
        {
            // Rewrites the text on every Value change, so programmatic assignments also show in
            // the current Format.
            Text = string.Format(Format ?? "{0}", Value);
            base.OnValueChanged(e);
        }

        protected override void UpdateEditText()
        {
            // Keeps only digits, '-' and '.', then clamps to Minimum..Maximum and rounds to
            // DecimalPlaces. For example, "12.345 V" with one decimal place gives 12.3.
            if (decimal.TryParse(new string(Text.ToCharArray().Where(a => Char.IsDigit(a) || a.Equals('.') || a.Equals('-')).ToArray()), out decimal value))
            {
                Value = Decimal.Round(Math.Min(Maximum, Math.Max(Minimum, value)), DecimalPlaces);
            }
            Text = string.Format(Format ?? "{0}", Value);
        }
    }
}
