using System.Windows.Forms;
using MessageBox = Velbebex.Common.Controls.Skinned.MessageBox;

namespace MelnoZa.Common
{
    public static class DialogUtilities
    {
        /// <summary>
        /// This function acts in the same way as <see cref="System.Windows.Forms.MessageBox.Show(string, string, MessageBoxButtons, MessageBoxIcon)"/>
        /// however with the addition of an option to not show this dialog again. The result of this checkbox is returned in <paramref name="checkBoxFinallyChecked"/>.
        /// </summary>
        /// <param name="caption"><see langword="null"/> means use <see cref="Application.ProductName"/></param>
        public static DialogResult ShowMessageBoxWithDoNotShowThisAgainOption(
            string text,
            MessageBoxButtons messageBoxButtons,
            MessageBoxDefaultButton defaultButtonIndex,
            string checkBoxText,
            bool checkBoxInitiallyChecked,
            out bool checkBoxFinallyChecked,
            MessageBoxIcon icon = MessageBoxIcon.Question,
            string caption = null,
            FormStartPosition formStartPosition = FormStartPosition.CenterParent)
        {
            // The skinned MessageBox carries the checkbox; a null caption falls back to the
            // product name so the title bar is never blank.
            MessageBox dialog = new MessageBox(
                text,
                caption ?? Application.ProductName,
                messageBoxButtons,
                icon,
                defaultButtonIndex,
                checkBoxText,
                checkBoxInitiallyChecked)
            { StartPosition = formStartPosition };

            // The checkbox state is read only after ShowDialog returns, so it reflects what the
            // user left it as, whichever button closed the dialog.
            DialogResult dialogResult = dialog.ShowDialog();
            checkBoxFinallyChecked = dialog.Checked;
            return dialogResult;
        }
    }
}
