/*
 * A wizard step for calibrating one accelerometer axis on a given channel. It shows a picture of
 * the sensor in the chosen axis and orientation, and lets the user start or stop a capture or fall
 * back to a default calibration. It does no measuring itself. Its buttons and checkbox raise
 * StartRequested, StopRequested and DefaultCalibrationChanged, and a listener reports back through
 * SetProgress, ShowMovementDetected, ShowIncorrectSensorDirection and ShowCompleted.
 * SetHardwareConfiguration must be called before the step is shown, because OnShowStep
 * dereferences the stored configuration. Leaving by Next or Back raises StepLeaving first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using TSWizards;

internal class AccelerometerAxisStage : BaseStepNoHelp
{
    private Axis axis;

    private AxisOrientation orientation;

    /// <summary>
    /// Set by ShowCompleted and cleared when the default calibration box is ticked; together with
    /// the default flag it decides whether Next is enabled.
    /// </summary>
    private bool isAccelCalibrationCompleted;

    /// <summary>
    /// Only the first sensor of this configuration is used, both for the picture and for deciding
    /// whether the step is skipped.
    /// </summary>
    private NvhHardwareConfiguration casing;

    private Action beginClicked;

    private Action completedCal;

    private Action stageClosed;

    private Action<bool> inputDefaultExited;

    private bool isSensorBypassed;

    private bool inputDefaultCal;

    private IContainer components;

    private Label lblAccelAxisPositioning;

    private PictureBox pbxAxisMeasurement;

    private Button btnStartCalibration;

    private Button btnStopCalibration;

    private ProgressBar progressBar1;

    private CheckBox cbxDefaultCalibration;

    private Label lblStatus;

    private Velbebex.Common.Controls.Skinned.Label lblChannelNo;

    public AccelerometerAxisStage(char channelNo)
    {
        this.InitializeComponent();

        // The flags start false, so the step begins as a normal, not yet calibrated measurement
        // with only Start enabled.
        this.IsSensorBypassed = false;
        this.IsDefaultCalibration = false;
        this.isAccelCalibrationCompleted = false;

        this.SetStartButtons(false);

        // The channel character is formatted into a resource text, so each stage instance is
        // labelled with the channel it calibrates.
        this.lblChannelNo.Text = string.Format(MelnoZa.Common.Properties.Resources.Calibration_Channel, channelNo);
    }

    public event Action StartRequested
    {
        add { this.beginClicked = (Action)Delegate.Combine(this.beginClicked, value); }

        remove { this.beginClicked = (Action)Delegate.Remove(this.beginClicked, value); }
    }

    public event Action StopRequested
    {
        add { this.completedCal = (Action)Delegate.Combine(this.completedCal, value); }

        remove { this.completedCal = (Action)Delegate.Remove(this.completedCal, value); }
    }

    public event Action StepLeaving
    {
        add { this.stageClosed = (Action)Delegate.Combine(this.stageClosed, value); }

        remove { this.stageClosed = (Action)Delegate.Remove(this.stageClosed, value); }
    }

    public event Action<bool> DefaultCalibrationChanged
    {
        add { this.inputDefaultExited = (Action<bool>)Delegate.Combine(this.inputDefaultExited, value); }

        remove { this.inputDefaultExited = (Action<bool>)Delegate.Remove(this.inputDefaultExited, value); }
    }

    public bool IsDefaultCalibration
    {
        get { return this.inputDefaultCal; }
        set { this.inputDefaultCal = value; }
    }

    public bool IsSensorBypassed
    {
        get { return this.isSensorBypassed; }
        set { this.isSensorBypassed = value; }
    }

    public void SetProgress(int progress)
    {
        // A warning in the status label is cleared only once progress exceeds 10: values 0 to 10
        // leave it shown, and 11 clears it.
        if (progress > 10) {
            this.lblStatus.Text = string.Empty;
        }

        // The value goes to the progress bar unchecked, so it must lie within the bar's range set
        // from resources.
        this.progressBar1.Value = progress;
    }

    public void SetHardwareConfiguration(NvhHardwareConfiguration configuration)
    {
        this.casing = configuration;
    }

    public void ShowIncorrectSensorDirection()
    {
        this.lblStatus.Text = MelnoZa.Common.Properties.Resources.Incorrect_Sensor_Direction;
    }

    internal void SetAxis(Axis selectedAxis, AxisOrientation selectedDirection)
    {
        this.axis = selectedAxis;
        this.orientation = selectedDirection;
    }

    internal void ShowCompleted()
    {
        this.isAccelCalibrationCompleted = true;

        // The completed flag is set first so that the button refresh inside CalibrationCancelled
        // enables Next; that call also raises StopRequested.
        this.CalibrationCancelled();

        this.lblStatus.ForeColor = Control.DefaultForeColor;
        // The colour goes back from the red set at start to the default, as this text reports
        // success.
        this.lblStatus.Text = MelnoZa.Common.Properties.Resources.AccelerometerAxisStage_Completed_Completed;
    }

    internal void ShowMovementDetected()
    {
        this.lblStatus.Text = MelnoZa.Common.Properties.Resources
                                       .AccelerometerAxisStage_MovementDetected_Please_keep_acclerometer_steady;
    }

    protected override void OnNext()
    {
        // StepLeaving is raised before the base class moves the wizard, in both directions.
        this.OnCalibrationStageClosed();
        base.OnNext();
    }

    protected override void OnBack()
    {
        this.OnCalibrationStageClosed();
        base.OnBack();
    }

    /// <summary>
    /// Called by the wizard when this step is ready to display. Choose what buttons will be visibile.
    /// </summary>
    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        var sensor = this.casing.GetFirstSensor();

        this.pbxAxisMeasurement.Image = AccelerometerImageSelector.GetImageForAccelerometer(
            sensor.Name,
            this.axis,
            this.orientation);

        if (e.Direction == BaseWizard.StepDirection.Forward) {
            if (this.IsSensorBypassed || sensor.IsMicrophone) {
                // A bypassed or microphone sensor leaves the buttons as they are; if this is the
                // last step, the wizard closes, otherwise it steps on to the next step.
                if (this.IsFinishStep) {
                    this.Wizard.Close();
                } else {
                    this.Wizard.MoveNext();
                }

                return;
            }
        }

        // Going back past a bypassed or microphone sensor moves back again, so such a step is
        // passed over whichever way the user moves.
        if (e.Direction == BaseWizard.StepDirection.Backward) {
            if (this.IsSensorBypassed || sensor.IsMicrophone) {
                this.Wizard.MoveBack();
                return;
            }
        }

        // A step that is actually shown starts idle, with Start enabled unless default calibration
        // is chosen and Stop disabled.
        this.SetStartButtons(false);
    }

    private void OnCalibrationStageClosed()
    {
        this.stageClosed?.Invoke();
    }

    private void btnStartCalibration_Click(object sender, EventArgs e)
    {
        this.lblStatus.Text = string.Empty;
        // Red is set for the warnings that may arrive during capture; ShowCompleted switches it
        // back.
        this.lblStatus.ForeColor = Color.Red;
        // Buttons switch to the calibrating state before StartRequested is raised, so a listener
        // that finishes at once through ShowCompleted leaves the step idle.
        this.SetStartButtons(true);
        this.beginClicked?.Invoke();
    }

    private void SetStartButtons(bool isCalibrating)
    {
        // Example: with default calibration chosen, Start and Stop are both disabled and Next is
        // enabled. Otherwise only Stop is on while calibrating with Next off, and when idle Start
        // is on and Next follows the completed flag.
        this.btnStartCalibration.Enabled = !isCalibrating && !this.inputDefaultCal;
        this.btnStopCalibration.Enabled = isCalibrating && !this.inputDefaultCal;

        // Wizard is checked because this also runs from the constructor, where it may not be set
        // yet.
        if (this.Wizard != null) {
            this.Wizard.NextEnabled = (!isCalibrating && this.isAccelCalibrationCompleted) || this.inputDefaultCal;
        }
    }

    private void btnStopCalibration_Click(object sender, EventArgs e)
    {
        this.lblStatus.Text = string.Empty;
        // Stopping takes the same path as completion, except that the completed flag is left as it
        // is.
        this.CalibrationCancelled();
    }

    private void CalibrationCancelled()
    {
        this.SetStartButtons(false);
        this.completedCal?.Invoke();
    }

    private void cbxDefaultCalibration_CheckedChanged(object sender, EventArgs e)
    {
        this.inputDefaultCal = this.cbxDefaultCalibration.Checked;

        if (this.inputDefaultCal) {
            this.lblStatus.Text = string.Empty;
            // Choosing the default discards a finished measurement and raises StopRequested;
            // unticking later leaves the flag false, so Next stays off until a new calibration
            // completes.
            this.isAccelCalibrationCompleted = false;
            this.completedCal?.Invoke();
        }

        this.SetStartButtons(false);
        // Listeners get the new checkbox state on both tick and untick.
        this.inputDefaultExited?.Invoke(this.inputDefaultCal);
    }

    #region Using system

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            if (this.components != null) {
                this.components.Dispose();
            }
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
        this.components = new Container();
        System.ComponentModel.ComponentResourceManager res = new System.ComponentModel.ComponentResourceManager(
            typeof(AccelerometerAxisStage));
        this.pbxAxisMeasurement = new PictureBox();
        this.lblAccelAxisPositioning = new Label();
        this.btnStartCalibration = new Button();
        this.btnStopCalibration = new Button();
        this.progressBar1 = new ProgressBar();
        this.cbxDefaultCalibration = new CheckBox();
        this.lblStatus = new Label();
        this.lblChannelNo = new Velbebex.Common.Controls.Skinned.Label();
        ((System.ComponentModel.ISupportInitialize)this.pbxAxisMeasurement).BeginInit();
        this.SuspendLayout();

        // pbxAxisMeasurement
        res.ApplyResources(this.pbxAxisMeasurement, "pbxAxisMeasurement");
        this.pbxAxisMeasurement.Name = "pbxAxisMeasurement";
        this.pbxAxisMeasurement.TabStop = false;

        // lblAccelAxisPositioning
        res.ApplyResources(this.lblAccelAxisPositioning, "lblAccelAxisPositioning");
        this.lblAccelAxisPositioning.Name = "lblAccelAxisPositioning";

        // btnStartCalibration
        res.ApplyResources(this.btnStartCalibration, "btnStartCalibration");
        this.btnStartCalibration.Name = "btnStartCalibration";
        this.btnStartCalibration.UseVisualStyleBackColor = true;
        this.btnStartCalibration.Click += new EventHandler(this.btnStartCalibration_Click);

        // btnStopCalibration
        res.ApplyResources(this.btnStopCalibration, "btnStopCalibration");
        this.btnStopCalibration.Name = "btnStopCalibration";
        this.btnStopCalibration.UseVisualStyleBackColor = true;
        this.btnStopCalibration.Click += new EventHandler(this.btnStopCalibration_Click);

        // progressBar1
        res.ApplyResources(this.progressBar1, "progressBar1");
        this.progressBar1.Name = "progressBar1";

        // cbxDefaultCalibration
        res.ApplyResources(this.cbxDefaultCalibration, "cbxDefaultCalibration");
        this.cbxDefaultCalibration.Name = "cbxDefaultCalibration";
        this.cbxDefaultCalibration.UseVisualStyleBackColor = true;
        this.cbxDefaultCalibration.CheckedChanged += new EventHandler(this.cbxDefaultCalibration_CheckedChanged);

        // lblStatus
        res.ApplyResources(this.lblStatus, "lblStatus");
        this.lblStatus.BackColor = SystemColors.ControlLight;
        this.lblStatus.ForeColor = Color.Red;
        this.lblStatus.Name = "lblStatus";

        // lblChannelNo
        res.ApplyResources(this.lblChannelNo, "lblChannelNo");
        this.lblChannelNo.Name = "lblChannelNo";

        // AccelerometerAxisStage
        this.Controls.Add(this.lblChannelNo);
        this.Controls.Add(this.lblStatus);
        this.Controls.Add(this.cbxDefaultCalibration);
        this.Controls.Add(this.progressBar1);
        this.Controls.Add(this.btnStopCalibration);
        this.Controls.Add(this.btnStartCalibration);
        this.Controls.Add(this.lblAccelAxisPositioning);
        this.Controls.Add(this.pbxAxisMeasurement);
        this.Name = "AccelerometerAxisStage";
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this.pbxAxisMeasurement, 0);
        this.Controls.SetChildIndex(this.lblAccelAxisPositioning, 0);
        this.Controls.SetChildIndex(this.btnStartCalibration, 0);
        this.Controls.SetChildIndex(this.btnStopCalibration, 0);
        this.Controls.SetChildIndex(this.progressBar1, 0);
        this.Controls.SetChildIndex(this.cbxDefaultCalibration, 0);
        this.Controls.SetChildIndex(this.lblStatus, 0);
        this.Controls.SetChildIndex(this.lblChannelNo, 0);
        ((System.ComponentModel.ISupportInitialize)this.pbxAxisMeasurement).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
    #endregion
}
