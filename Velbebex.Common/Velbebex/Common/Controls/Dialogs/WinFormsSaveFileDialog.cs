/*
 * Holds the filter, folder and file name between uses and copies them into a new Windows Forms
 * dialog each time it is shown, disposing that dialog once it closes.
 */
using System.Windows.Forms;
using NorleFen.UI;

namespace Velbebex.Common.Controls.Dialogs
{
    /// <summary><see cref="ISaveFileDialog"/> over the Windows Forms save-file dialog.</summary>
    public class WinFormsSaveFileDialog : ISaveFileDialog
    {
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }

        public DialogResults ShowDialog() => ShowDialog(null);

        public DialogResults ShowDialog(object owner)
        {
            using (var dialog = new SaveFileDialog { Filter = Filter, InitialDirectory = InitialDirectory, FileName = FileName })
            {
                // A control stands in for its form; if the control has no form, the control itself
                // is the owner, and any other object shows the dialog without an owner.
                var window = (owner as Control)?.FindForm() ?? owner as IWin32Window;
                var result = window != null ? dialog.ShowDialog(window) : dialog.ShowDialog();
                if (result != DialogResult.OK)
                    return DialogResults.Cancel;
                // FileName changes only on OK, so a cancelled dialog keeps the earlier name.
                FileName = dialog.FileName;
                return DialogResults.OK;
            }
        }
    }
}
