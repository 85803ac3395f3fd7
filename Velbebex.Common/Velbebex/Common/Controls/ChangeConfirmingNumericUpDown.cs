using System;
using System.Globalization;
using System.Windows.Forms;

namespace Velbebex.Common.Controls
{
    /// <summary>
    /// A numeric up-down that asks <see cref="UserValueChangeConfirmation"/> before taking a value
    /// the user steps to or types; a refused typed value is replaced by the current one.
    /// Values set by code are taken without asking.
    /// </summary>
    public class ChangeConfirmingNumericUpDown : NumericUpDown
    {
        // The value as last taken. Reading Value validates pending typed text (and so would ask
        // again), so the control keeps its own copy.
        private decimal _value;
        private bool _readingValue;

        public event EventHandler<ChangeConfirmingNumericUpDownCancelEventArgs> UserValueChangeConfirmation;

        /// <summary>
        /// Sets the value from code, without asking <see cref="UserValueChangeConfirmation"/>.
        /// </summary>
        public void SetValue(decimal value)
        {
            Value = value;
        }

        public override void UpButton()
        {
            if (UserEdit)
                ValidateEditText();
            if (Confirm(Math.Min(Maximum, _value + Increment)))
                base.UpButton();
        }

        public override void DownButton()
        {
            if (UserEdit)
                ValidateEditText();
            if (Confirm(Math.Max(Minimum, _value - Increment)))
                base.DownButton();
        }

        protected override void OnValueChanged(EventArgs e)
        {
            _readingValue = true;
            try
            {
                _value = Value;
            }
            finally
            {
                _readingValue = false;
            }
            base.OnValueChanged(e);
        }

        protected override void ValidateEditText()
        {
            decimal typed;
            if (!_readingValue && UserEdit && !Hexadecimal && decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out typed))
            {
                typed = Math.Max(Minimum, Math.Min(Maximum, typed));
                if (!Confirm(typed))
                {
                    UserEdit = false;
                    UpdateEditText();
                    return;
                }
            }
            base.ValidateEditText();
        }

        private bool Confirm(decimal changingTo)
        {
            if (changingTo == _value)
                return true;
            var args = new ChangeConfirmingNumericUpDownCancelEventArgs(changingTo);
            UserValueChangeConfirmation?.Invoke(this, args);
            return !args.Cancel;
        }
    }
}
