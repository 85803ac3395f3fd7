namespace NoiseVibrationHarshness.Gui
{
    partial class VehicleRpmDisplay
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VehicleRpmDisplay));
            this._pbSignalQualityRpm = new System.Windows.Forms.PictureBox();
            this._labelSignalQualityRpm = new System.Windows.Forms.Label();
            this._signalQualityRPMText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._pbSignalQualityRpm)).BeginInit();
            this.SuspendLayout();
            // 
            // _pbSignalQualityRpm
            // 
            resources.ApplyResources(this._pbSignalQualityRpm, "_pbSignalQualityRpm");
            this._pbSignalQualityRpm.Name = "_pbSignalQualityRpm";
            this._pbSignalQualityRpm.TabStop = false;
            // 
            // _labelSignalQualityRpm
            // 
            resources.ApplyResources(this._labelSignalQualityRpm, "_labelSignalQualityRpm");
            this._labelSignalQualityRpm.Name = "_labelSignalQualityRpm";
            // 
            // _signalQualityRPMText
            // 
            resources.ApplyResources(this._signalQualityRPMText, "_signalQualityRPMText");
            this._signalQualityRPMText.Name = "_signalQualityRPMText";
            // 
            // SignalQualityControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._pbSignalQualityRpm);
            this.Controls.Add(this._labelSignalQualityRpm);
            this.Controls.Add(this._signalQualityRPMText);
            this.Name = "SignalQualityControl";
            ((System.ComponentModel.ISupportInitialize)(this._pbSignalQualityRpm)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox _pbSignalQualityRpm;
        private System.Windows.Forms.Label _labelSignalQualityRpm;
        private System.Windows.Forms.Label _signalQualityRPMText;
    }
}
