namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    partial class VibrationCustomToolTip
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrationCustomToolTip));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._headerLabel = new System.Windows.Forms.Label();
            this._mainTextLabel = new System.Windows.Forms.Label();
            this._linkLabel = new System.Windows.Forms.LinkLabel();
            this.borderPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.borderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._headerLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._mainTextLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._linkLabel, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _headerLabel
            // 
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._headerLabel.Name = "_headerLabel";
            // 
            // _mainTextLabel
            // 
            resources.ApplyResources(this._mainTextLabel, "_mainTextLabel");
            this._mainTextLabel.Name = "_mainTextLabel";
            // 
            // _linkLabel
            // 
            resources.ApplyResources(this._linkLabel, "_linkLabel");
            this._linkLabel.Name = "_linkLabel";
            // 
            // borderPanel
            // 
            resources.ApplyResources(this.borderPanel, "borderPanel");
            this.borderPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.borderPanel.Controls.Add(this.tableLayoutPanel1);
            this.borderPanel.Name = "borderPanel";
            // 
            // VibrationCustomToolTip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.borderPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CustomToolTip";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.borderPanel.ResumeLayout(false);
            this.borderPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label _headerLabel;
        private System.Windows.Forms.Label _mainTextLabel;
        private System.Windows.Forms.LinkLabel _linkLabel;
        private System.Windows.Forms.Panel borderPanel;
    }
}
