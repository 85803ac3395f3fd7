namespace PropshaftBalancing.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Handles display of the a simple message dialog
    /// </summary>
    public partial class MessageBoxDialog : Form
    {
        /// <summary>
        /// Creates and displays a message box dialog
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        public MessageBoxDialog(string text, string caption)
        {
            this.InitializeComponent();
            // The caption becomes the window title and the text goes in the label, which sizes
            // itself to fit.
            this.Text = caption;
            this._mainTextLabel.Text = text;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void CloseDialog(object sender, EventArgs e)
        {
            // Sets OK so a caller using ShowDialog sees OK; Show, as used by the balancing screen,
            // ignores the result.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
