/*
 * A borderless popup form for editing a box's notes. Each edit refreshes the "(n/1000)" counter
 * and raises TextChanged with the full text. Pressing Escape or clicking the close button hides
 * the form rather than closing it, so the same instance can be shown again through Show(point).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// ReSharper disable once CheckNamespace
namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    public partial class NvhBoxNotes : Form
    {
        /// <summary>
        /// The parameterless constructor runs first, so the controls exist before the text and
        /// counter are set.
        /// </summary>
        public NvhBoxNotes(string notes) : this()
        {
            txtNotes.Text = notes;
            UpdateCharacterCount();
        }

        private NvhBoxNotes()
        {
            InitializeComponent();
            txtNotes.KeyDown += TxtNotes_KeyDown;
        }

        /// <summary>
        /// This hides Control.TextChanged; subscribers receive the notes text.
        /// </summary>
        public new event Action<string> TextChanged;

        public new void Show(Point point)
        {
            Location = point;
            base.Show();
            Focus();
            txtNotes.SelectAll();
        }

        private void TxtNotes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
                return;
            }

            if (e.Control & (e.KeyCode == Keys.A))
                txtNotes.SelectAll();
        }

        private void UpdateCharacterCount()
        {
            // The label shows the current length against 1000; for example, 25 characters gives
            // "(25/1000)".
            lblNoCharsLeft.Text = string.Format("({0}/1000)", txtNotes.Text.Length);
        }

        private void TxtNotes_TextChanged(object sender, EventArgs e)
        {
            UpdateCharacterCount();
            TextChanged?.Invoke(txtNotes.Text);
        }

        private void TheButton_Click(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
