namespace BatteryTest
{
    partial class AzureUploadFeedbackForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.textBox = new System.Windows.Forms.TextBox();
            this.enforceSizeLimitCheckBox = new Velbebex.Common.Controls.Skinned.CheckBox();
            this.ClearButton = new Velbebex.Common.Controls.Skinned.Button();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.BackColor = System.Drawing.Color.White;
            this.textBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox.ForeColor = System.Drawing.Color.Black;
            this.textBox.Location = new System.Drawing.Point(12, 38);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox.Size = new System.Drawing.Size(377, 232);
            this.textBox.TabIndex = 0;
            this.textBox.WordWrap = false;
            // 
            // enforceSizeLimitCheckBox
            // 
            this.enforceSizeLimitCheckBox.AutoSize = true;
            this.enforceSizeLimitCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.enforceSizeLimitCheckBox.Checked = true;
            this.enforceSizeLimitCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.enforceSizeLimitCheckBox.Location = new System.Drawing.Point(13, 13);
            this.enforceSizeLimitCheckBox.Name = "enforceSizeLimitCheckBox";
            this.enforceSizeLimitCheckBox.Size = new System.Drawing.Size(155, 19);
            this.enforceSizeLimitCheckBox.TabIndex = 1;
            this.enforceSizeLimitCheckBox.Text = "Enforce upload size limit";
            this.enforceSizeLimitCheckBox.UseVisualStyleBackColor = false;
            this.enforceSizeLimitCheckBox.CheckedChanged += new System.EventHandler(this.enforceSizeLimitCheckBox_CheckedChanged);
            // 
            // ClearButton
            // 
            this.ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ClearButton.Location = new System.Drawing.Point(314, 9);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(75, 23);
            this.ClearButton.TabIndex = 2;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = false;
            this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // AzureUploadFeedbackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(401, 282);
            this.Controls.Add(this.ClearButton);
            this.Controls.Add(this.enforceSizeLimitCheckBox);
            this.Controls.Add(this.textBox);
            this.Name = "AzureUploadFeedbackForm";
            this.Text = "Azure Upload Details";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
