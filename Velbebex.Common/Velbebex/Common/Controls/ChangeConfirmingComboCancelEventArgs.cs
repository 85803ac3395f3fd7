using System.ComponentModel;

namespace Velbebex.Common.Controls
{
    /// <summary>A selection the user is making in a <see cref="ChangeConfirmingComboBox"/>; set Cancel to refuse it.</summary>
    public class ChangeConfirmingComboCancelEventArgs : CancelEventArgs
    {
    }
}
