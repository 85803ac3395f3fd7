/*
 * Shows a plain Windows Forms message box and maps its answer to DialogResults.
 */
using System.Windows.Forms;
using NorleFen.UI;

namespace Velbebex.Common.Controls.Dialogs
{
    /// <summary><see cref="IMessageBoxService"/> over the Windows Forms message box.</summary>
    public class MessageBoxService : IMessageBoxService
    {
        public DialogResults Show(string text, string caption, bool withCancel)
        {
            var result = System.Windows.Forms.MessageBox.Show(text, caption, withCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK);
            // Any answer other than OK, including closing the box, becomes Cancel.
            return result == DialogResult.OK ? DialogResults.OK : DialogResults.Cancel;
        }
    }
}
