using System.ComponentModel;

namespace Velbebex.Common.Controls
{
    /// <summary>A click the user is making on a <see cref="ChangeConfirmingCheckBox"/>; set Cancel to refuse it.</summary>
    public class ChangeConfirmingCheckBoxCancelEventArgs : CancelEventArgs
    {
    }
}
