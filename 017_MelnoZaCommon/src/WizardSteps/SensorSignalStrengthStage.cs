/*
 * A wizard step that shows a picture, prompt labels and a horizontal equaliser bar for vibration
 * signal quality. Callers set the bar's scale with UpdateSignalQualityRange and then push readings
 * through SetVibrationSignalQuality, which moves onto the UI thread when needed and updates the
 * bar only while the step is visible. Protected properties give derived steps access to the
 * labels, picture and equaliser so they can change their text or content.
 */
using MelnoZa.Common.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using System;
using BrivaVik.Ranges;

namespace MelnoZa.Common.WizardSteps
{
    public class SensorSignalStrengthStage
      : BaseStepNoHelp
    {
        #region Data Members
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private PictureBox pictureBox1;
        private Label label1;
        private Label _labelSignalQualityVibration;
        private EqualiserControl _signalQualityVibration;
        private Label lblPromptNext;
        private Label label2;
        #endregion
        #region Constructors
        public SensorSignalStrengthStage()
        {
            InitializeComponent();
        }
        #endregion
        #region Properties
        protected PictureBox PictureBox
        {
            get { return pictureBox1; }
            set { pictureBox1 = value; }
        }

        /// <summary>
        /// Gets/Sets the Tap Sensor Label to update when prompting the user
        /// to tap the sensor.
        /// </summary>
        protected Label TapSensorLabel
        {
            get { return label1; }
            set { label1 = value; }
        }

        /// <summary>
        /// Gets/Sets the Connect Sensor Label to update when prompting the user
        /// to connect the sensor.
        /// </summary>
        protected Label ConnectSensorLabel
        {
            get { return label2; }
            set { label2 = value; }
        }

        protected Label SignalQualityVibrationLabel
        {
            get { return _labelSignalQualityVibration; }
            set { _labelSignalQualityVibration = value; }
        }

        protected EqualiserControl SignalQualityVibrationEqualizer
        {
            get { return _signalQualityVibration; }
            set { _signalQualityVibration = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the value shown by the vibration signal quality visualization.
        /// Only the maximum signal is displayed.
        /// </summary>
        /// <param name="minSignal">Minimum signal quantity</param>
        /// <param name="maxSignal">Maximum signal quantity</param>
        public void SetVibrationSignalQuality(double minSignal, double maxSignal)
        {
            SetVibrationSignalQuality(maxSignal);
        }

        public void SetVibrationSignalQuality(double maxSignal)
        {
            // From a worker thread, once the handle exists, the call is queued onto the UI thread
            // with BeginInvoke and returns at once so the caller never blocks; the queued call
            // re-enters this method on the UI thread.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => SetVibrationSignalQuality(maxSignal)));
                return;
            }
            // A cross-thread call that could not be queued above, because this control has no
            // handle yet, is dropped rather than touching the control from the wrong thread.
            if (this.InvokeRequired)
            {
                return;
            }
                
            // Readings that arrive while the step is hidden are discarded, and the bar keeps its
            // last value.
            if (IsVisible)
            {
                _signalQualityVibration.Value = maxSignal;
            }
        }
        public void UpdateSignalQualityRange(BrivaVik.Ranges.RangeD range)
        {
            if (range != null)
            {
                
                // The bar always starts at zero whatever the range's low end is; for example, a
                // range of 2 to 10 gives a scale of 0 to 10. A null range leaves the scale
                // unchanged.
                _signalQualityVibration.Min = 0;
                _signalQualityVibration.Max = range.High;
            }
        } 
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SensorSignalStrengthStage));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this._labelSignalQualityVibration = new System.Windows.Forms.Label();
            this._signalQualityVibration = new MelnoZa.Common.Controls.EqualiserControl();
            this.label2 = new System.Windows.Forms.Label();
            this.lblPromptNext = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // Description
            // 
            resources.ApplyResources(this.Description, "Description");
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _labelSignalQualityVibration
            // 
            resources.ApplyResources(this._labelSignalQualityVibration, "_labelSignalQualityVibration");
            this._labelSignalQualityVibration.Name = "_labelSignalQualityVibration";
            // 
            // _signalQualityVibration
            // 
            this._signalQualityVibration.Horizontal = true;
            resources.ApplyResources(this._signalQualityVibration, "_signalQualityVibration");
            this._signalQualityVibration.Name = "_signalQualityVibration";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblPromptNext
            // 
            resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
            this.lblPromptNext.Name = "lblPromptNext";
            // 
            // SensorSignalStrengthStage
            // 
            this.Controls.Add(this.lblPromptNext);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._labelSignalQualityVibration);
            this.Controls.Add(this._signalQualityVibration);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Name = "SensorSignalStrengthStage";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this._signalQualityVibration, 0);
            this.Controls.SetChildIndex(this._labelSignalQualityVibration, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.lblPromptNext, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
