using System;
using System.Windows.Forms;

namespace Velbebex.Common.Controls
{
    /// <summary>
    /// A check box that asks <see cref="UserCheckStateChangeConfirmation"/> before a click (or
    /// the space bar) changes it; a refused click leaves it as it was.
    /// </summary>
    public class ChangeConfirmingCheckBox : CheckBox
    {
        public event EventHandler<ChangeConfirmingCheckBoxCancelEventArgs> UserCheckStateChangeConfirmation;

        /// <summary>
        /// Sets the check state from code, without asking <see cref="UserCheckStateChangeConfirmation"/>.
        /// </summary>
        public void SetChecked(bool isChecked)
        {
            Checked = isChecked;
        }

        protected override void OnClick(EventArgs e)
        {
            var args = new ChangeConfirmingCheckBoxCancelEventArgs();
            UserCheckStateChangeConfirmation?.Invoke(this, args);
            if (!args.Cancel)
                base.OnClick(e);
        }
    }
}
