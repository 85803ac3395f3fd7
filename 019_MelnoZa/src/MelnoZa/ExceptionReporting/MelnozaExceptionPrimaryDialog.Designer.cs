namespace MelnoZa.ExceptionReporting
{
    partial class MelnozaExceptionPrimaryDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button _saveToFileButton;
        private System.Windows.Forms.Button _sendReportButton;
        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel topBannerTableLayoutPanel;
        private System.Windows.Forms.Label _topErrorTextLabel;
        private System.Windows.Forms.PictureBox iconPictureBox;
        private System.Windows.Forms.LinkLabel _sendErrorReportLabel;
        private System.Windows.Forms.CheckBox _restartCheckBox;
        private System.Windows.Forms.LinkLabel _supportLinkLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label _EmailAddressLabel;
        private System.Windows.Forms.TextBox _emailAddressTextBox;
        private System.Windows.Forms.Label _describeDoingLabel;
        private System.Windows.Forms.TextBox _additionalInfoTextBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MelnozaExceptionPrimaryDialog));
            this._saveToFileButton = new System.Windows.Forms.Button();
            this._sendReportButton = new System.Windows.Forms.Button();
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._supportLinkLabel = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._EmailAddressLabel = new System.Windows.Forms.Label();
            this._emailAddressTextBox = new System.Windows.Forms.TextBox();
            this._describeDoingLabel = new System.Windows.Forms.Label();
            this._additionalInfoTextBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.topBannerTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._topErrorTextLabel = new System.Windows.Forms.Label();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this._sendErrorReportLabel = new System.Windows.Forms.LinkLabel();
            this._restartCheckBox = new System.Windows.Forms.CheckBox();
            this.mainTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.topBannerTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _saveToFileButton
            // 
            this.Font = Velbebex.Common.Drawing.Fonts.StandardFont();
            resources.ApplyResources(this._saveToFileButton, "_saveToFileButton");
            this._saveToFileButton.Name = "_saveToFileButton";
            this._saveToFileButton.UseVisualStyleBackColor = true;
            // 
            // _sendReportButton
            // 
            resources.ApplyResources(this._sendReportButton, "_sendReportButton");
            this._sendReportButton.Name = "_sendReportButton";
            this._sendReportButton.UseVisualStyleBackColor = true;
            // 
            // mainTableLayoutPanel
            // 
            resources.ApplyResources(this.mainTableLayoutPanel, "mainTableLayoutPanel");
            this.mainTableLayoutPanel.Controls.Add(this._supportLinkLabel, 0, 2);
            this.mainTableLayoutPanel.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.mainTableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 8);
            this.mainTableLayoutPanel.Controls.Add(this.topBannerTableLayoutPanel, 0, 0);
            this.mainTableLayoutPanel.Controls.Add(this._sendErrorReportLabel, 0, 1);
            this.mainTableLayoutPanel.Controls.Add(this._restartCheckBox, 0, 7);
            this.mainTableLayoutPanel.MaximumSize = new System.Drawing.Size(460, 0);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            // 
            // _supportLinkLabel
            // 
            resources.ApplyResources(this._supportLinkLabel, "_supportLinkLabel");
            this._supportLinkLabel.Name = "_supportLinkLabel";
            this._supportLinkLabel.TabStop = true;
            this._supportLinkLabel.UseCompatibleTextRendering = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._EmailAddressLabel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._emailAddressTextBox, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._describeDoingLabel, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._additionalInfoTextBox, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _EmailAddressLabel
            // 
            resources.ApplyResources(this._EmailAddressLabel, "_EmailAddressLabel");
            this._EmailAddressLabel.Name = "_EmailAddressLabel";
            // 
            // _emailAddressTextBox
            // 
            resources.ApplyResources(this._emailAddressTextBox, "_emailAddressTextBox");
            this._emailAddressTextBox.Name = "_emailAddressTextBox";
            // 
            // _describeDoingLabel
            // 
            resources.ApplyResources(this._describeDoingLabel, "_describeDoingLabel");
            this._describeDoingLabel.Name = "_describeDoingLabel";
            // 
            // _additionalInfoTextBox
            // 
            resources.ApplyResources(this._additionalInfoTextBox, "_additionalInfoTextBox");
            this._additionalInfoTextBox.Name = "_additionalInfoTextBox";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._saveToFileButton, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._sendReportButton, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // topBannerTableLayoutPanel
            // 
            resources.ApplyResources(this.topBannerTableLayoutPanel, "topBannerTableLayoutPanel");
            this.topBannerTableLayoutPanel.Controls.Add(this._topErrorTextLabel, 0, 0);
            this.topBannerTableLayoutPanel.Controls.Add(this.iconPictureBox, 1, 0);
            this.topBannerTableLayoutPanel.Name = "topBannerTableLayoutPanel";
            // 
            // _topErrorTextLabel
            // 
            resources.ApplyResources(this._topErrorTextLabel, "_topErrorTextLabel");
            this._topErrorTextLabel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._topErrorTextLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this._topErrorTextLabel.Name = "_topErrorTextLabel";
            this._topErrorTextLabel.Font = Velbebex.Common.Drawing.Fonts.TitleFont();
            // 
            // iconPictureBox
            // 
            resources.ApplyResources(this.iconPictureBox, "iconPictureBox");
            this.iconPictureBox.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.TabStop = false;
            // 
            // _sendErrorReportLabel
            // 
            resources.ApplyResources(this._sendErrorReportLabel, "_sendErrorReportLabel");
            this._sendErrorReportLabel.Name = "_sendErrorReportLabel";
            this._sendErrorReportLabel.TabStop = true;
            this._sendErrorReportLabel.UseCompatibleTextRendering = true;
            this._sendErrorReportLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnViewReportContentsLinkClicked);
            // 
            // _restartCheckBox
            // 
            resources.ApplyResources(this._restartCheckBox, "_restartCheckBox");
            this._restartCheckBox.Checked = true;
            this._restartCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._restartCheckBox.Name = "_restartCheckBox";
            this._restartCheckBox.UseVisualStyleBackColor = true;
            // 
            // MelnozaExceptionPrimaryDialog
            // 
            this.AcceptButton = this._sendReportButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mainTableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionPrimaryDialog";
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.mainTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.topBannerTableLayoutPanel.ResumeLayout(false);
            this.topBannerTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
