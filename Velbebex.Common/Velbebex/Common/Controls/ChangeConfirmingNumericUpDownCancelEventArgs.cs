using System.ComponentModel;

namespace Velbebex.Common.Controls
{
    /// <summary>A change the user is making to a <see cref="ChangeConfirmingNumericUpDown"/>; set Cancel to refuse it.</summary>
    public class ChangeConfirmingNumericUpDownCancelEventArgs : CancelEventArgs
    {
        public ChangeConfirmingNumericUpDownCancelEventArgs(decimal changingToValue)
        {
            ChangingToValue = changingToValue;
        }

        /// <summary>The value the control takes if the change is not cancelled.</summary>
        public decimal ChangingToValue { get; }
    }
}
