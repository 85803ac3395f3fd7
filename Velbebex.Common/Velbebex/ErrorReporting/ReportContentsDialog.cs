/*
 * Shows the names of the files an error report holds in a small window centred on its parent, with
 * the readme listed first and a single close button.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Velbebex.ErrorReporting
{
    /// <summary>Lists the files an error report holds.</summary>
    public class ReportContentsDialog : Form
    {
        public ReportContentsDialog(ReportFiles files)
        {
            Text = "Report contents";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(480, 240);
            var list = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
            list.Items.Add(BaseExceptionReporter.ReadmeFileName);
            // Each entry shows its value as the display name, or the file name from its key when
            // the value is empty, then the key; key logs/run.txt with no value shows run.txt
            // (logs/run.txt).
            list.Items.AddRange(files.Select(f => (object)(string.IsNullOrEmpty(f.Value) ? Path.GetFileName(f.Key) : f.Value) + "  (" + f.Key + ")").ToArray());
            var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(list);
            Controls.Add(close);
            // One button serves as accept and cancel, so Enter and Escape both close the dialog.
            AcceptButton = close;
            CancelButton = close;
        }
    }
}
