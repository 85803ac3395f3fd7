using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// The OK and Cancel buttons along the bottom of the small dialogs that lay out their fields in a
    /// two-column table.
    /// </summary>
    internal static class OkCancelRow
    {
        /// <summary>Adds the row across both columns and makes the buttons the form's accept and cancel buttons.</summary>
        /// <returns>The OK button, for the caller to handle or give a dialog result.</returns>
        public static Button Add(Form form, TableLayoutPanel layout)
        {
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            layout.Controls.Add(buttons);
            layout.SetColumnSpan(buttons, 2);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return ok;
        }
    }
}
