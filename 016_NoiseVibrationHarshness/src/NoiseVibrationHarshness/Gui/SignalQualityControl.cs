/*
 * Shows whether an RPM signal is present: a check or cross icon plus the RPM as text.
 * SetRpmSignalQuality may be called from any thread; calls off the UI thread are posted back with
 * BeginInvoke, and the display is redrawn only when the value changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui
{
    public class SignalQualityControl : UserControl
    {
        /// <summary>
        /// Last value passed in; starts at 0, matching the cross icon and "0 RPM" text that
        /// SetDefaultValue puts up, so a first call with 0 changes nothing on screen.
        /// </summary>
        private double _rpm;

        public SignalQualityControl()
        {
            InitializeComponent();
            // Seed default value
            SetDefaultValue();
        }


        public void SetRpmSignalQuality(double rpm)
        {
            // Posting needs a window handle; before one exists the call falls through to the check
            // below.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                                                    {
                                                        this.SetRpmSignalQuality(rpm);
                                                    });
                return;
            }


            // Still off the UI thread with no way to marshal, so the update is dropped and _rpm is
            // left unchanged.
            if (this.InvokeRequired) return;


            if (!rpm.Equals(this._rpm))
            {
                // Any positive rpm gets the check icon; zero or negative gets the cross. Example:
                // 1234.6 shows the check and "1,235 RPM" under an English culture, since n0 rounds
                // and groups digits.
                _pbSignalQualityRpm.Image = rpm > 0
                                                ? Properties.Resources.CheckIcon
                                                : Properties.Resources.CrossIcon;

                _signalQualityRPMText.Text = string.Format("{0:n0} RPM", rpm);
            }

            this._rpm = rpm;
        }

        private void SetDefaultValue()
        {
            _pbSignalQualityRpm.Image = Properties.Resources.CrossIcon;
            _signalQualityRPMText.Text = string.Format("{0:n0} RPM", 0);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof( SignalQualityControl));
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

        private IContainer components;
        private PictureBox _pbSignalQualityRpm;
        private Label _labelSignalQualityRpm;
        private Label _signalQualityRPMText;
    }
}
