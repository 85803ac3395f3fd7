using System;
using System.Windows.Forms;

namespace Velbebex.Common.Controls
{
    /// <summary>
    /// A combo box that asks <see cref="UserIndexChangeConfirmation"/> when the user picks an
    /// item; a refused pick puts the previous selection back. Selections made by code are taken
    /// without asking.
    /// </summary>
    public class ChangeConfirmingComboBox : ComboBox
    {
        // The selection before the latest change, and the latest one, so a refused pick can be
        // undone whichever of SelectedIndexChanged and SelectionChangeCommitted comes first.
        private int _previousIndex = -1;
        private int _currentIndex = -1;

        public event EventHandler<ChangeConfirmingComboCancelEventArgs> UserIndexChangeConfirmation;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndex != _currentIndex)
            {
                _previousIndex = _currentIndex;
                _currentIndex = SelectedIndex;
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            int from = SelectedIndex == _currentIndex ? _previousIndex : _currentIndex;
            var args = new ChangeConfirmingComboCancelEventArgs();
            UserIndexChangeConfirmation?.Invoke(this, args);
            if (args.Cancel)
            {
                SelectedIndex = from;
                return;
            }
            base.OnSelectionChangeCommitted(e);
        }
    }
}
