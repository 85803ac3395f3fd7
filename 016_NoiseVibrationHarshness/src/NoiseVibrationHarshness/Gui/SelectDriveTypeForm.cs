/*
 * Dialog that asks for a drive type: the embedded SelectDrivetrain control raises one event per
 * button, and each handler here records the matching TransmissionDriveType and closes the form.
 * The caller passes the current value and reads PowerTrainType after the form closes; if it is
 * closed without pressing a button, the initial value remains.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui
{
    public class SelectDriveTypeForm : Form
    {
        /// <summary>
        /// Chains to the private constructor so the controls and event wiring exist before the
        /// initial value is stored.
        /// </summary>
        public SelectDriveTypeForm(TransmissionDriveType initialValue)
            : this()
        {

            PowerTrainType = initialValue;
        }
        private SelectDriveTypeForm()
        {
            InitializeComponent();
            WireUp();
        }

        private TransmissionDriveType _powerTrainType;

        /// <summary>
        /// Set only by the constructor and the button handlers, so callers can read it but not
        /// change it.
        /// </summary>
        public TransmissionDriveType PowerTrainType
        {
            get { return _powerTrainType; }
            private set { _powerTrainType = value; }
        }

        /// <summary>
        /// Must run after InitializeComponent, which creates selectDrivetrainControl; subscribing
        /// earlier would dereference null.
        /// </summary>
        private void WireUp()
        {
            selectDrivetrainControl.AllWheelDriveClick += new System.Action(selectDrivetrainControl_AllWheelDriveClick);
            selectDrivetrainControl.FourWheelDriveClick += new System.Action(selectDrivetrainControl_FourWheelDriveClick);
            selectDrivetrainControl.RearWheelDriveClick += new System.Action(selectDrivetrainControl_RearWheelDriveClick);
            selectDrivetrainControl.FrontWheelDriveClick += new System.Action(selectDrivetrainControl_FrontWheelDriveClick);
        }

        /// <summary>
        /// Each handler sets its drive type before Close, so the value is in place by the time the
        /// caller reads it.
        /// </summary>
        void selectDrivetrainControl_AllWheelDriveClick()
        {
            PowerTrainType = TransmissionDriveType.AllWheelDrive;
            Close();
        }

        void selectDrivetrainControl_FourWheelDriveClick()
        {
            PowerTrainType = TransmissionDriveType.FourWheelDrive;
            Close();
        }

        void selectDrivetrainControl_RearWheelDriveClick()
        {
            PowerTrainType = TransmissionDriveType.RearWheelDrive;
            Close();
        }

        void selectDrivetrainControl_FrontWheelDriveClick()
        {
            PowerTrainType = TransmissionDriveType.FrontWheelDrive;
            Close();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectDriveTypeForm));
            this.lblTitle = new System.Windows.Forms.Label();
            this.selectDrivetrainControl = new NoiseVibrationHarshness.Gui.SelectDrivetrain();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.Name = "lblTitle";
            // 
            // selectDrivetrainControl
            // 
            resources.ApplyResources(this.selectDrivetrainControl, "selectDrivetrainControl");
            this.selectDrivetrainControl.Name = "selectDrivetrainControl";
            // 
            // SelectDriveTypeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.selectDrivetrainControl);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SelectDriveTypeForm";
            this.ResumeLayout(false);

        }

        #endregion
        private IContainer components;
        private Label lblTitle;
        private SelectDrivetrain selectDrivetrainControl;
    }
}
