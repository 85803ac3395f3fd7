/*
 * Supplies the Windows Forms views, with a new save-file dialog on each request.
 */
using NorleFen.UI;

namespace Velbebex.Common.Controls.Dialogs
{
    /// <summary>The Windows Forms views.</summary>
    public class WinFormsViewLocator : IViewLocator
    {
        public ISaveFileDialog GetSaveFileDialog()
        {
            return new WinFormsSaveFileDialog();
        }
    }
}
