/*
 * Asks the user, in a small modal dialog, whether to export only the selected PIDs or all of them,
 * with the selected option checked first. The constructor is private, so the dialog is reached
 * only through the static ShowDialog. That method shows the dialog, reads the choice and disposes
 * the form.
 */
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    /// <summary>
    /// Asks whether to export only the selected PIDs or all of them.
    /// </summary>
    internal class ExportSelectedPidsOrAllPidsForm : Form
    {
        private readonly RadioButton _selected;

        private ExportSelectedPidsOrAllPidsForm(int selectedCount)
        {
            Text = Properties.Resources.ExportPidDialogTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Checked at start, so pressing Enter straight away exports the selected PIDs.
            _selected = new RadioButton { Text = string.Format("Selected PIDs ({0})", selectedCount), AutoSize = true, Checked = true };
            var all = new RadioButton { Text = "All PIDs", AutoSize = true };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            // A right-to-left flow puts Cancel, added first, at the right edge and OK to its left.
            buttons.Controls.Add(ok);
            layout.Controls.AddRange(new Control[] { _selected, all, buttons });
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public static DialogResult ShowDialog(int selectedCount, out PidExportSelection pidExportSelection)
        {
            using (var form = new ExportSelectedPidsOrAllPidsForm(selectedCount))
            {
                DialogResult result = form.ShowDialog();
                // The choice is read after the dialog closes but before the form is disposed. It
                // is set even on Cancel, so callers must check the returned result first.
                pidExportSelection = form._selected.Checked ? PidExportSelection.SelectedPids : PidExportSelection.AllPids;
                return result;
            }
        }
    }
}
