/*
 * Builds a message box form in code. It uses a two-column table with the icon in column 0, the
 * text and optional check box in column 1, and a row of buttons across both columns at the bottom.
 * The buttons come from the MessageBoxButtons value, and each one closes the form with its own
 * DialogResult. The default and Escape buttons are chosen after all buttons are made. The static
 * Show methods build a box without a check box, show it modally and dispose it.
 */
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common.Drawing;

namespace Velbebex.Common.Controls.Skinned
{
    /// <summary>
    /// A message box in the program's style that can also carry a check box (e.g. "Do not show
    /// this again"), whose state is read from <see cref="Checked"/> after the box closes.
    /// </summary>
    public class MessageBox : Form
    {
        /// <summary>
        /// Null when no check box text was given; Checked treats that case as unchecked.
        /// </summary>
        private readonly System.Windows.Forms.CheckBox _checkBox;

        public MessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, string checkBoxText = null, bool isChecked = false)
        {
            Text = caption ?? string.Empty;
            Font = Fonts.StandardFont();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // With GrowAndShrink the form sizes itself to the table, so no fixed size is set.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
            var image = IconFor(icon);
            // Icons other than the four handled leave column 0 empty.
            if (image != null)
                layout.Controls.Add(new PictureBox { Image = image.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 10, 0) }, 0, 0);
            // A maximum width of 420 pixels makes long text wrap; a height of 0 sets no height
            // limit.
            layout.Controls.Add(new System.Windows.Forms.Label { Text = text ?? string.Empty, AutoSize = true, MaximumSize = new Size(420, 0) }, 1, 0);

            if (checkBoxText != null)
            {
                _checkBox = new System.Windows.Forms.CheckBox { Text = checkBoxText, Checked = isChecked, AutoSize = true };
                layout.Controls.Add(_checkBox, 1, 1);
            }

            var buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            var results = ResultsFor(buttons);
            var created = new System.Windows.Forms.Button[results.Length];
            // Buttons are added from last to first into a right-to-left flow, so the last one
            // lands at the right edge and they read in results order from left to right, for
            // example OK then Cancel.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                // The caption is the enum name, such as Yes or Retry, and the DialogResult makes a
                // click close the modal box with that result.
                created[i] = new System.Windows.Forms.Button { Text = results[i].ToString(), DialogResult = results[i] };
                buttonPanel.Controls.Add(created[i]);
            }
            layout.Controls.Add(buttonPanel, 0, 2);
            layout.SetColumnSpan(buttonPanel, 2);
            Controls.Add(layout);

            // Button1 maps to 0, Button2 to 1 and Button3 to 2, clamped to the last button:
            // Button3 on an OK/Cancel box picks index 1, which is Cancel.
            int defaultIndex = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            // The default button is both the Enter button and the control focused when the box
            // opens.
            AcceptButton = created[System.Math.Min(defaultIndex, created.Length - 1)];
            ActiveControl = created[System.Math.Min(defaultIndex, created.Length - 1)];
            foreach (var button in created)
            {
                // Escape presses the Cancel button, or the lone OK button of an OK-only box;
                // Yes/No and Abort/Retry/Ignore boxes get no Escape button.
                if (button.DialogResult == DialogResult.Cancel || (results.Length == 1 && button.DialogResult == DialogResult.OK))
                    CancelButton = button;
            }
        }

        /// <summary>State of the check box when the box was closed; false when it has none.</summary>
        public bool Checked => _checkBox != null && _checkBox.Checked;

        /// <summary>
        /// Owner may be null, in which case the box has no owner; the form is disposed once the
        /// modal loop returns.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (var box = new MessageBox(text, caption, buttons, icon))
            {
                return owner != null ? box.ShowDialog(owner) : box.ShowDialog();
            }
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon);
        }

        /// <summary>
        /// Returns the button results in display order; unhandled values, OK included, give a
        /// single OK button.
        /// </summary>
        private static DialogResult[] ResultsFor(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }

        /// <summary>
        /// Aliases share values with these members (Hand and Stop with Error, Exclamation with
        /// Warning, Asterisk with Information), so they match too; None gives null.
        /// </summary>
        private static Icon IconFor(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                default:
                    return null;
            }
        }
    }
}
