/*
 * Checks the numeric up-down, check box and combo box that raise a confirmation event before a
 * user change. Each keeps its old value when a handler sets Cancel. The two small subclasses
 * expose protected WinForms hooks so the tests can act as the user.
 */
using System;
using Velbebex.Common.Controls;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class ChangeConfirmingControlsTests
    {
        private class ClickableCheckBox : ChangeConfirmingCheckBox
        {
            /// <summary>
            /// OnClick is the path a real click takes, so calling it stands in for the user
            /// toggling the box.
            /// </summary>
            public void UserClick() => OnClick(EventArgs.Empty);
        }

        private class PickableComboBox : ChangeConfirmingComboBox
        {
            /// <summary>
            /// Sets the index first and then raises SelectionChangeCommitted, the same order a real
            /// pick follows. The control therefore sees the new index and can restore the old one
            /// when the change is refused.
            /// </summary>
            public void UserPick(int index)
            {
                SelectedIndex = index;
                OnSelectionChangeCommitted(EventArgs.Empty);
            }
        }

        [Fact]
        public void NumericUpDownAsksBeforeAStepAndKeepsItsValueWhenRefused()
        {
            var upDown = new ChangeConfirmingNumericUpDown { Minimum = 0, Maximum = 10, Value = 5 };
            decimal asked = -1;
            bool refuse = true;
            // The handler records the requested value, and it refuses the change while refuse is
            // true.
            upDown.UserValueChangeConfirmation += (s, e) => { asked = e.ChangingToValue; e.Cancel = refuse; };

            // From 5 the up step asks for 6, and refusing it leaves Value at 5.
            upDown.UpButton();
            Assert.Equal(6m, asked);
            Assert.Equal(5m, upDown.Value);

            // Typed text goes through the same confirmation: 9 is asked for and refused.
            upDown.Text = "9";
            Assert.Equal(5m, upDown.Value);
            Assert.Equal(9m, asked);

            refuse = false;
            // Once allowed, the down step from 5 gives 4.
            upDown.DownButton();
            Assert.Equal(4m, upDown.Value);
        }

        [Fact]
        public void CheckBoxAndComboBoxUndoARefusedUserChange()
        {
            var checkBox = new ClickableCheckBox { Checked = false };
            checkBox.UserCheckStateChangeConfirmation += (s, e) => e.Cancel = true;
            checkBox.UserClick();
            Assert.False(checkBox.Checked);

            var combo = new PickableComboBox();
            combo.Items.AddRange(new object[] { "a", "b", "c" });
            combo.SelectedIndex = 0;
            combo.UserIndexChangeConfirmation += (s, e) => e.Cancel = true;
            combo.UserPick(2);
            Assert.Equal(0, combo.SelectedIndex);
        }
    }
}
