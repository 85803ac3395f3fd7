/*
 * Shows a borderless progress dialog with a message label, a progress bar and a Cancel button laid
 * out in a table. Most setters call Application.DoEvents so that a change is painted at once, even
 * while the caller keeps the UI thread busy. Clicking the button raises Cancel and then closes the
 * form if CloseOnCancel is set. Because the form has no border, painting draws a one-pixel frame
 * in ForeColor, and each resize forces a repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    public class IndicatorForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private ProgressBar progressBar1;
        private Button button1;
        private TableLayoutPanel tableLayoutPanel1;

        public IndicatorForm() => this.InitializeComponent();

        public event EventHandler Cancel;

        public bool CloseOnCancel { get; set; }

        public string Message { set { this.label1.Text = value; Application.DoEvents(); } }

        public string ButtonText { set { button1.Text = value; Application.DoEvents(); } }

        public ProgressBarStyle Style
        {
            get
            {
                return this.progressBar1.Style;
            }
            set
            {
                this.progressBar1.Style = value;
            }
        }

        public double Progress
        {
            get { return this.progressBar1.Value; }
            // The cast drops the fraction, so 2.9 shows as 2, and the progress bar throws if the
            // result lies outside its Minimum to Maximum range.
            set { this.progressBar1.Value = (int) value; Application.DoEvents(); }
        }

        public ProgressBarStyle ProgressStyle
        {
            get { return this.progressBar1.Style; }
            set { this.progressBar1.Style = value; Application.DoEvents(); }
        }

        public bool ProgressView
        {
            get { return this.progressBar1.Visible; }
            set { this.progressBar1.Visible = value; Application.DoEvents(); }
        }

        public int Max
        {
            get { return this.progressBar1.Maximum; }
            set { this.progressBar1.Maximum = value; }
        }

        public void Increment()
        {
            // Throws once Value already equals Max.
            this.progressBar1.Value++;
        }

        public void HideCancelButton() => this.button1.Visible = false;

        private void OnCancel(object sender, EventArgs e)
        {
            try
            {
                // Handlers receive null for the event arguments.
                Cancel?.Invoke(this, null);
            }
            finally
            {
                // This runs even when a Cancel handler throws, so the form still closes before the
                // exception propagates.
                if (CloseOnCancel)
                {
                    Close();
                }
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
        }

        private void OnResize(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Width and height are reduced by one so that the right and bottom edges stay inside
            // the client area: a 100 by 50 client gets a frame from (0,0) to (99,49).
            e.Graphics.DrawRectangle(new Pen(ForeColor),
                                     ClientRectangle.Left,
                                     ClientRectangle.Top,
                                     ClientRectangle.Width - 1,
                                     ClientRectangle.Height - 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndicatorForm));
            this.label1 = new Label();
            this.progressBar1 = new ProgressBar();
            this.button1 = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 3);
            this.label1.Name = "label1";
            // 
            // progressBar1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.progressBar1, 3);
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.Text = Properties.Resources.Caption_Cancel;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.OnCancel);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.button1, 1, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // IndicatorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "IndicatorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.OnLoad);
            this.Paint += new PaintEventHandler(this.OnPaint);
            this.Resize += new EventHandler(this.OnResize);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
