/*
 * Shows a modal warning that an imported custom PID conflicts with one already held, and returns
 * the user's choice. Setting Conflict rebuilds a list of text items: the question, a note, the
 * existing PID's details, a header and the incoming PID's details. The text picture box's Paint
 * handler draws these items top to bottom with word wrap, then resizes the form to fit them. The
 * icon panel is laid out from the system warning icon's size when the form is shown and whenever
 * the panel or picture is resized. Each answer button stores a response and closes the form, and
 * the static ShowDialog returns that response once the modal loop ends.
 */
using Velbebex.Automotive.OBD.Commands;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public class PidImportConflictResolutionDialog : System.Windows.Forms.Form
    {
        // Define constants.
        private const int kPanelMargin = 32;
        /// <summary>
        /// Pixel gaps added above a text item: after a paragraph, before the replacement header,
        /// and between detail lines. kPanelMargin is both the text margin on every side and the
        /// icon's offset.
        /// </summary>
        private const int kMessageLineGapAfterParagraph = 24;
        private const int kMessageHeaderGap = 16;
        private const int kMessageLineGapWithinParagraph = 8;

        private PidImportConflict m_conflict;
        /// <summary>
        /// Assigning Conflict rebuilds the display items at once, so the text always matches the
        /// current conflict.
        /// </summary>
        public PidImportConflict Conflict { get => m_conflict; private set { m_conflict = value; PopulateDisplay(); } }
        private readonly List<ResolutionDialogTextItem> m_dialogTextItems = new List<ResolutionDialogTextItem>();

        /// <summary>
        /// Set only by the four answer buttons and read by the static ShowDialog after the form
        /// closes.
        /// </summary>
        private ConflictDialogResponse m_response;

        public PidImportConflictResolutionDialog(PidImportConflict conflict)
        {
            // Conflict is set before InitializeComponent, so PopulateDisplay runs while
            // _textPictureBox is still null; its null-conditional Invalidate call lets this order
            // work.
            Conflict = conflict;
            //
            // Required for designer support.
            //
            InitializeComponent();
        }

        /// <summary>
        /// Static helper that builds the dialog, runs it modally, and disposes it after reading the
        /// response.
        /// </summary>
        public static ConflictDialogResponse ShowDialog (PidImportConflict conflict)
        {
            using (var dlg = new PidImportConflictResolutionDialog(conflict))
            {
                dlg.ShowDialog();
                // Closing through Cancel, Escape or the title bar runs no answer handler, so the
                // enum's default value is returned.
                return dlg.m_response;
            }
        }


        #region Dialog design UI event handling (icon picture)

        /// <summary>
        /// Clears the whole client area to the window color before drawing the warning icon at the
        /// top-left corner.
        /// </summary>
        private void _iconPictureBox_Paint(object sender, PaintEventArgs e)
        {
            // Fill the client area with the background color. It's important to do this because of the bitmap's 
            // space at the viewing edges.

            using (Brush br = new SolidBrush(SystemColors.Window))
            {
                var clientRect = new Rectangle(new Point(0, 0), _iconPictureBox.ClientSize);
                e.Graphics.FillRectangle(br, clientRect);
            }

            // Draw the suitable icon.
            e.Graphics.DrawIcon(SystemIcons.Warning, 0, 0);
        }

        #endregion // Dialog design UI event handling (icon picture)


        #region Dialog design UI event handling (icon panel)

        /// <summary>
        /// The picture box is sized to the warning icon before the panel is laid out, so the panel
        /// width comes from the icon's real size.
        /// </summary>
        private void PidImportConflictResolutionDialog_Shown(object sender, EventArgs e)
        {
            // Size the icon picture box and the icon panel.

            _iconPictureBox.ClientSize = SystemIcons.Warning.Size;
            LayoutIconPanel();

            // Set focus to the Yes button.

            _yesButton.Focus();
        }


        private void _iconPanel_Resize(object sender, EventArgs e)
        {
            LayoutIconPanel();
        }


        /// <summary>
        /// Places the icon kPanelMargin from the top and left and makes the panel exactly as wide
        /// as the icon's right edge. For a 32 by 32 icon, Right is 32 + 32 = 64, so the panel is 64
        /// wide with no right margin.
        /// </summary>
        private void LayoutIconPanel()
        {
            _iconPictureBox.Size = SystemIcons.Warning.Size;
            _iconPictureBox.Top = kPanelMargin;
            _iconPictureBox.Left = kPanelMargin;
            _iconPanel.Width = _iconPictureBox.Right;
            _iconPictureBox.Invalidate();  // Makes sure the picture is repainted in cases where the form is resized.
        }


        private void _iconPictureBox_Resize(object sender, EventArgs e)
        {
            // Lay out the  icon panel again. We have to do this because we cannot be sure that the icon panel's
            // Resize event will be fired after the icon picture's Size has been changed. In particular, the Resize 
            // event of the panel is not fired when the Size of the icon picture is increased.

            LayoutIconPanel();
        }
        #endregion // Dialog design UI event handling (icon panel)


        #region Dialog design UI event handling (text picture)

        private void PidImportConflictResolutionDialog_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the text items and rebuilds them in display order: the question with no gap, the
        /// bold note 24 below, the four lines for the PID already held, the bold header 16 below,
        /// then the four lines for the incoming PID. Any location other than Library selects the
        /// capturing-list wording.
        /// </summary>
        private void PopulateDisplay()
        {
            m_dialogTextItems.Clear();

            if (Conflict.ExistingPidsLocation == ExistingPidsLocation.Library)
                PrepareForText(Properties.Resources.PidImportReplaceLibraryQuestion, false, 0);
            else
                PrepareForText(Properties.Resources.PidImportReplaceCapturingListQuestion, false, 0);

            if (Conflict.ExistingPidsLocation == ExistingPidsLocation.Library)
                PrepareForText(Properties.Resources.PidImportLibraryNote, true, kMessageLineGapAfterParagraph);
            else
                PrepareForText(Properties.Resources.PidImportCapturingListNote, true, kMessageLineGapAfterParagraph);

            PaintList(Conflict.PidToPossiblyReplace);
            PrepareForText(Properties.Resources.PidImportReplacementPidHeader, true, kMessageHeaderGap);
            PaintList(Conflict.PidToPossiblyImport);

            // Repaints with the new items; this is skipped while the control does not exist yet.
            _textPictureBox?.Invalidate();
        }

        private void PrepareForText(string text, bool bold, int gapAbove)
        {
            var textItem = new ResolutionDialogTextItem(text, bold, gapAbove);
            m_dialogTextItems.Add(textItem);
        }

        /// <summary>
        /// Adds four plain lines for one PID, each a resource label followed by its number, name,
        /// formula or unit symbol, with an 8-pixel gap above each line.
        /// </summary>
        private void PaintList(ObdiiCustom list)
        {
            PrepareForText(Properties.Resources.PidImportPidHeader + list.Pid.ToString(), false, kMessageLineGapWithinParagraph);
            PrepareForText(Properties.Resources.PidImportDescriptionHeader + list.Name, false, kMessageLineGapWithinParagraph);
            PrepareForText(Properties.Resources.PidImportFormulaHeader + list.Formula, false, kMessageLineGapWithinParagraph);
            PrepareForText(Properties.Resources.PidImportUnitsHeader + list.Units.Symbol, false, kMessageLineGapWithinParagraph);
        }

        private void _textPictureBox_Paint(object sender, PaintEventArgs e)
        {
            // Fill the client area with the background color. It's important to do this because of the bitmap's 
            // space at the viewing edges.

            using (Brush br = new SolidBrush(SystemColors.Window))
            {
                var clientRect = new Rectangle(new Point(0, 0), _textPictureBox.ClientSize);
                e.Graphics.FillRectangle(br, clientRect);
            }

            // Items stack downward from the top margin: each adds its gap, wraps to the box width
            // minus both margins, and moves yPos down by its measured height. In a 400-wide box
            // the wrap width is 336, and a 15-high question followed by a 24-gap note puts the
            // note at 32 + 15 + 24 = 71.
            float yPos = kPanelMargin;
            using (var boldFont = new Font(this.Font, FontStyle.Bold))
            {
                using (Brush textBrush = new SolidBrush(SystemColors.ControlText))
                {
                    foreach (var item in m_dialogTextItems)
                    {
                        yPos += item.GapAbove;
                        float xPos = kPanelMargin;
                        float maxWidth = _textPictureBox.ClientSize.Width - (kPanelMargin * 2);
                        var font = item.Bold ? boldFont : this.Font;
                        // The int.MaxValue height leaves height unlimited, so the measured size
                        // covers every wrapped line.
                        var size = e.Graphics.MeasureString(item.Text, font, new SizeF(maxWidth, int.MaxValue));
                        e.Graphics.DrawString(item.Text, font, textBrush, new RectangleF(xPos, yPos, size.Width, size.Height));
                        yPos += size.Height;
                    }

                    // Fits the form height to the bottom of the text plus a margin plus the
                    // buttons panel, keeping the width. A final yPos of 250.3 gives Ceiling(282.3)
                    // = 283 before the panel height is added.
                    int height = (int)Math.Ceiling(yPos + kPanelMargin);
                    ClientSize = new Size(ClientSize.Width, height + _buttonsPanel.Height);
                }
            }
        }

        #endregion // Dialog design UI event handling (text picture)


        #region Dialog design UI event handling (buttons panel)
        /// <summary>
        /// Each answer handler records its response before closing, so the static ShowDialog can
        /// return it.
        /// </summary>
        private void _yesToAllButton_Click(object sender, EventArgs e)
        {
            m_response = ConflictDialogResponse.YesToAll;

            Close();
        }


        private void _noToAllButton_Click(object sender, EventArgs e)
        {
            m_response = ConflictDialogResponse.NoToAll;

            Close();
        }


        private void _yesButton_Click(object sender, EventArgs e)
        {
            m_response = ConflictDialogResponse.Yes;

            Close();
        }


        private void _noButton_Click(object sender, EventArgs e)
        {
            m_response = ConflictDialogResponse.No;

            Close();
        }

        #endregion // Dialog design UI event handling (buttons panel)

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are disposed only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PidImportConflictResolutionDialog));
            this._buttonsPanel = new System.Windows.Forms.Panel();
            this._yesToAllButton = new System.Windows.Forms.Button();
            this._noToAllButton = new System.Windows.Forms.Button();
            this._yesButton = new System.Windows.Forms.Button();
            this._noButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._iconPanel = new System.Windows.Forms.Panel();
            this._iconPictureBox = new System.Windows.Forms.PictureBox();
            this._textPictureBox = new System.Windows.Forms.PictureBox();
            this._buttonsPanel.SuspendLayout();
            this._iconPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._iconPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._textPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _buttonsPanel
            // 
            this._buttonsPanel.Controls.Add(this._yesToAllButton);
            this._buttonsPanel.Controls.Add(this._noToAllButton);
            this._buttonsPanel.Controls.Add(this._yesButton);
            this._buttonsPanel.Controls.Add(this._noButton);
            this._buttonsPanel.Controls.Add(this._cancelButton);
            resources.ApplyResources(this._buttonsPanel, "_buttonsPanel");
            this._buttonsPanel.Name = "_buttonsPanel";
            // 
            // _yesToAllButton
            // 
            resources.ApplyResources(this._yesToAllButton, "_yesToAllButton");
            this._yesToAllButton.Name = "_yesToAllButton";
            this._yesToAllButton.UseVisualStyleBackColor = true;
            this._yesToAllButton.Click += new System.EventHandler(this._yesToAllButton_Click);
            // 
            // _noToAllButton
            // 
            resources.ApplyResources(this._noToAllButton, "_noToAllButton");
            this._noToAllButton.Name = "_noToAllButton";
            this._noToAllButton.UseVisualStyleBackColor = true;
            this._noToAllButton.Click += new System.EventHandler(this._noToAllButton_Click);
            // 
            // _yesButton
            // 
            resources.ApplyResources(this._yesButton, "_yesButton");
            this._yesButton.Name = "_yesButton";
            this._yesButton.UseVisualStyleBackColor = true;
            this._yesButton.Click += new System.EventHandler(this._yesButton_Click);
            // 
            // _noButton
            // 
            resources.ApplyResources(this._noButton, "_noButton");
            this._noButton.Name = "_noButton";
            this._noButton.UseVisualStyleBackColor = true;
            this._noButton.Click += new System.EventHandler(this._noButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _iconPanel
            // 
            this._iconPanel.BackColor = System.Drawing.SystemColors.Window;
            this._iconPanel.Controls.Add(this._iconPictureBox);
            resources.ApplyResources(this._iconPanel, "_iconPanel");
            this._iconPanel.Name = "_iconPanel";
            this._iconPanel.Resize += new System.EventHandler(this._iconPanel_Resize);
            // 
            // _iconPictureBox
            // 
            resources.ApplyResources(this._iconPictureBox, "_iconPictureBox");
            this._iconPictureBox.Name = "_iconPictureBox";
            this._iconPictureBox.TabStop = false;
            this._iconPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this._iconPictureBox_Paint);
            this._iconPictureBox.Resize += new System.EventHandler(this._iconPictureBox_Resize);
            // 
            // _textPictureBox
            // 
            resources.ApplyResources(this._textPictureBox, "_textPictureBox");
            this._textPictureBox.Name = "_textPictureBox";
            this._textPictureBox.TabStop = false;
            this._textPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this._textPictureBox_Paint);
            // 
            // PidImportConflictResolutionDialog
            // 
            this.AcceptButton = this._yesButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._textPictureBox);
            this.Controls.Add(this._iconPanel);
            this.Controls.Add(this._buttonsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PidImportConflictResolutionDialog";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PidImportConflictResolutionDialog_Load);
            this.Shown += new System.EventHandler(this.PidImportConflictResolutionDialog_Shown);
            this._buttonsPanel.ResumeLayout(false);
            this._iconPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._iconPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._textPictureBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
        private System.Windows.Forms.Panel _buttonsPanel;
        private System.Windows.Forms.Panel _iconPanel;
        private System.Windows.Forms.PictureBox _iconPictureBox;
        private System.Windows.Forms.PictureBox _textPictureBox;
        private System.Windows.Forms.Button _yesToAllButton;
        private System.Windows.Forms.Button _noToAllButton;
        private System.Windows.Forms.Button _yesButton;
        private System.Windows.Forms.Button _noButton;
        private System.Windows.Forms.Button _cancelButton;
    }
}
