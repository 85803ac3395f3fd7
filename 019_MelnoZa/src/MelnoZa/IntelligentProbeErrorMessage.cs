/*
 * Shows a fixed-border dialog with an image beside an error text and an optional Cancel button,
 * laid out by nested panels that size to their contents. Clicking Cancel sets Cancelled and closes
 * the form, so callers read Cancelled after the dialog returns to tell a cancel from any other
 * close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa
{
    public class IntelligentProbeErrorMessage : Form
    {
        #region Fields (9)
        private bool _cancelled;
        private IContainer components;
        private TableLayoutPanel basePanel;
        private Label errorLabel;
        private Button cancel;
        private TableLayoutPanel bottomPanel;
        private TableLayoutPanel topPanel;
        private PictureBox pictureBox;
        private TableLayoutPanel imageCenterPanel;
        #endregion Fields

        #region Constructors (1)

        public IntelligentProbeErrorMessage(string errorMessage, bool showCancelButton)
        {
            InitializeComponent();

            SizeChanged += new EventHandler(IntelligentProbeErrorMessage_SizeChanged);

            this.errorLabel.Text = errorMessage;
            this.cancel.Visible = showCancelButton;
        }
        #endregion Constructors

        #region Properties (1)

        public bool Cancelled
        {
            get
            {
                return _cancelled;
            }

            private set
            {
                _cancelled = value;
            }
        }
        #endregion Properties

        #region Methods (4)

        void IntelligentProbeErrorMessage_SizeChanged(object sender, EventArgs e)
        {
            // Caps the label 100 pixels narrower than the form so that a long auto-sized message
            // wraps instead of widening the dialog; e.g. a 784-wide form limits the label to 684.
            errorLabel.MaximumSize = new Size(this.Width - 100, this.Height);
        }

        private void cancel_Click(object s, EventArgs args)
        {
            _cancelled = true;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IntelligentProbeErrorMessage));
            this.basePanel = new TableLayoutPanel();
            this.bottomPanel = new TableLayoutPanel();

            this.cancel = new Button();
            this.errorLabel = new Label();
            this.topPanel = new TableLayoutPanel();
            this.pictureBox = new PictureBox();
            this.imageCenterPanel = new TableLayoutPanel();
            this.basePanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox)).BeginInit();
            this.imageCenterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // basePanel
            // 
            this.basePanel.AutoSize = true;
            this.basePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.basePanel.ColumnCount = 1;
            this.basePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            this.basePanel.Controls.Add(this.bottomPanel, 0, 1);
            this.basePanel.Controls.Add(this.topPanel, 0, 0);
            this.basePanel.Dock = DockStyle.Fill;
            this.basePanel.Location = new Point(0, 0);
            this.basePanel.Name = "BasePanel";
            this.basePanel.RowCount = 2;
            this.basePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.basePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.basePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.basePanel.Size = new System.Drawing.Size(784, 434);
            this.basePanel.TabIndex = 0;
            // 
            // bottomPanel
            // 
            this.bottomPanel.AutoSize = true;
            this.bottomPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.bottomPanel.ColumnCount = 3;
            this.bottomPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334f));
            this.bottomPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334f));
            this.bottomPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334f));

            this.bottomPanel.Controls.Add(this.cancel, 1, 0);
            this.bottomPanel.Dock = DockStyle.Fill;
            this.bottomPanel.Location = new Point(3, 53);
            this.bottomPanel.Name = "BottomPanel";
            this.bottomPanel.RowCount = 1;
            this.bottomPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.bottomPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 388f));
            this.bottomPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 388f));
            this.bottomPanel.Size = new Size(778, 378);
            this.bottomPanel.TabIndex = 2;
            // 
            // cancel

            // 
            this.cancel.AutoSize = true;
            this.cancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.cancel.Dock = DockStyle.Fill;
            this.cancel.FlatStyle = FlatStyle.System;
            this.cancel.Font = this.errorLabel.Font;
            this.cancel.Location = new Point(262, 3);
            this.cancel.Name = "Cancel";
            this.cancel.Size = new Size(253, 372);
            this.cancel.TabIndex = 1;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += cancel_Click;
            // 
            // errorLabel
            // 
            this.errorLabel.AutoSize = true;
            this.errorLabel.Font = new Font("Microsoft Sans Serif", 10f);
            this.errorLabel.Location = new Point(54, 10);
            this.errorLabel.Margin = new Padding(10, 10, 10, 10);
            this.errorLabel.Name = "ErrorLabel";
            this.errorLabel.Size = new Size(81, 17);
            this.errorLabel.TabIndex = 0;
            this.errorLabel.Text = "growLabel1";
            // 
            // topPanel
            // 
            this.topPanel.AutoSize = true;
            this.topPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.topPanel.ColumnCount = 2;
            this.topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            this.topPanel.Controls.Add(this.errorLabel, 1, 0);
            this.topPanel.Controls.Add(this.imageCenterPanel, 0, 0);
            this.topPanel.Dock = DockStyle.Fill;
            this.topPanel.Location = new Point(3, 3);
            this.topPanel.Name = "TopPanel";
            this.topPanel.RowCount = 1;
            this.topPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.topPanel.Size = new Size(778, 44);
            this.topPanel.TabIndex = 3;
            // 
            // pictureBox
            // 
            this.pictureBox.Dock = DockStyle.Fill;
            this.pictureBox.Image = (Image)(resources.GetObject("pictureBox.Image"));
            this.pictureBox.Location = new Point(3, 3);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new Size(32, 32);
            this.pictureBox.TabIndex = 1;
            this.pictureBox.TabStop = false;
            // 
            // imageCenterPanel
            // 
            this.imageCenterPanel.AutoSize = true;
            this.imageCenterPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.imageCenterPanel.ColumnCount = 1;
            this.imageCenterPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            this.imageCenterPanel.Controls.Add(this.pictureBox, 0, 1);
            this.imageCenterPanel.Dock = DockStyle.Fill;
            this.imageCenterPanel.Location = new Point(3, 3);
            this.imageCenterPanel.Name = "ImageCenterPanel";
            this.imageCenterPanel.RowCount = 3;
            this.imageCenterPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.imageCenterPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.imageCenterPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.imageCenterPanel.Size = new Size(38, 38);
            this.imageCenterPanel.TabIndex = 1;
            // 
            // IntelligentProbeErrorMessage
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;

            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(784, 434);
            this.ControlBox = false;
            this.Controls.Add(this.basePanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IntelligentProbeErrorMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.basePanel.ResumeLayout(false);
            this.basePanel.PerformLayout();

            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            ((ISupportInitialize)(this.pictureBox)).EndInit();
            this.imageCenterPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Methods
    }
}
