/*
 * Guides a user through a two-step accelerometer calibration. It measures the sensor at a positive
 * and then a negative orientation of the Y axis, and stores half the distance between the two
 * readings. Each step's start and stop requests create and stop a CalibrationProcessor, whose
 * progress, completion and movement events are routed back to that step. Signals pushed from
 * outside reach only the most recently created processor. The Next button writes the result into
 * the hardware configuration, or clears stored values when a step switched to the default
 * calibration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.CaptureController;
using NoiseVibrationHarshness.Gui.Wizards;
using NoiseVibrationHarshness.Gui.Wizards.Stages;
using NoiseVibrationHarshness.VibrationSettings;
using TSWizards;
using CalibrationProcessor = NoiseVibrationHarshness.Gui.Wizards.Stages.CalibrationProcessor;

internal class CalibrationWizard : BaseWizard, IConverterListener
{
    /// <summary>
    /// Raised when either step is left, and on close if a calibration pass was started, so
    /// subscribers may see it several times.
    /// </summary>
    public event Action Finished;

    private readonly CaptureControl captureController;

    private readonly IVibrationSettings vibrationSettings;

    /// <summary>
    /// The protected constructor runs the designer setup first. SelectDefaultChannel reads
    /// vibrationSettings, so it must follow the field assignments.
    /// </summary>
    internal CalibrationWizard(IVibrationSettings vibrationSettings, CaptureControl captureController) : this()
    {
        this.captureController = captureController;
        this.vibrationSettings = vibrationSettings;
        vibrationSettings.AddConfigurationListener(this.OnConfigurationChanged);
        RegisterForConverterNotification();
        this.SelectDefaultChannel();
    }

    private AccelerometerAxisStage accelerometerPosXAxisStage;
    /// <summary>
    /// Holds the processor of the most recently started pass; each start replaces it, and it stays
    /// null until the first start.
    /// </summary>
    private CalibrationProcessor calibrationProcessor;
    private bool forwardMovementForceOverridden;
    /// <summary>
    /// NaN marks a side without a measured value; the Next handler writes a result only once
    /// neither plane is NaN.
    /// </summary>
    private double negXAxisPlane = double.NaN;
    private double posXAxisPlane = double.NaN;

    protected CalibrationWizard()
    {
        InitializeComponent();
    }

    private AccelerometerAxisStage _accelerometerNegXAxisStage;

    private char _sensorDirectionChannel;

    public char ChannelLetter { get => _sensorDirectionChannel; set => _sensorDirectionChannel = value; }

    public void SelectDefaultChannel()
    {
        var channeLayoutList = vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetCurrentConfiguration().ToArray();

        // On a three-axis setup the second listed channel is preferred when it is enabled, and the
        // && short-circuit means index 1 is read only in that case; otherwise the first enabled
        // channel is used.
        if (vibrationSettings.NvhHardwareConfiguration.SensorSetup == NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.SensorSetup.ThreeAxis && channeLayoutList[1].Enabled)
            ChannelLetter = channeLayoutList[1].Tag;
        else
            ChannelLetter = channeLayoutList.FirstOrDefault(static item => item.Enabled).Tag;
    }

    public void PushSignal(double value)
    {
        // Samples arriving before any pass has started are dropped by the null check.
        calibrationProcessor?.SetSignal(value);
    }

    public void DeviceConnected()
    {
        // Calls from another thread are re-posted to the UI thread when a handle exists; the
        // following check returns for any cross-thread call that could not be posted.
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(this.DeviceConnected));
            return;
        }

        if (InvokeRequired) return;

        EnableCurrentStep(true);
        EnableBottomPanel(true);
    }

    public void DeviceDisconnected()
    {
        // Same marshalling as DeviceConnected; a disconnect disables the current step and the
        // bottom panel.
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(this.DeviceDisconnected));
            return;
        }

        if (InvokeRequired) return;

        EnableCurrentStep(false);
        EnableBottomPanel(false);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Listeners are removed after the base close handling; Finished is raised here only when a
        // calibration pass was started.
        CloseCalibrationWizard();
    }

    private void StartPositiveXAxisPathCalibration()
    {
        // The positive pass starts with zero for both the reference value and the error threshold
        // and, unlike the negative pass, does not subscribe to IncorrectSensorDirection.
        calibrationProcessor = new CalibrationProcessor(captureController, vibrationSettings, ChannelLetter);
        calibrationProcessor.SetProgress += this.accelerometerPosXAxisStage.SetProgress;
        calibrationProcessor.Completed += this.accelerometerPosXAxisStage.ShowCompleted;
        calibrationProcessor.MovementDetected += this.accelerometerPosXAxisStage.ShowMovementDetected;

        calibrationProcessor.Start(0, 0);
    }

    private void EndPositiveXAxisPathCalibration()
    {
        if (calibrationProcessor != null)
        {
            calibrationProcessor.Stop();

            // A result is kept only when the processor produced one and the step is not using the
            // default calibration; otherwise posXAxisPlane keeps its previous value, NaN at first.
            if (calibrationProcessor.HasCalibratedValue)
            {
                if (!this.accelerometerPosXAxisStage.IsDefaultCalibration)
                {
                    posXAxisPlane = calibrationProcessor.GetCalibratedValue();
                }
            }
        }
    }

    private void CloseCalibrationWizard()
    {
        if (calibrationProcessor != null)
        {
            calibrationProcessor.Stop();
            RaiseFinished();
        }

        UnRegisterForConverterNotification();
        vibrationSettings.RemoveConfigurationListener(this.OnConfigurationChanged);
    }

    private void RaiseFinished()
    {
        Finished?.Invoke();
    }

    private void RegisterForConverterNotification()
    {
        captureController.AddConnectedListener(this);
    }

    private void UnRegisterForConverterNotification()
    {
        captureController.RemoveConnectedListener(this);
    }

    private void OnNextClicked(object sender, EventArgs e)
    {
        // When a step chose the default calibration, stored values are cleared and no measured
        // result is written.
        if (forwardMovementForceOverridden)
        {
            vibrationSettings.NvhHardwareConfiguration.ClearCalibrationValues();
            return;
        }

        // Next is clicked after each step, so nothing is written until both passes have stored
        // values. Example: pos 1.2 and neg -0.8 give |2.0| / 2 = 1.0.
        if (!double.IsNaN(posXAxisPlane) && !double.IsNaN(negXAxisPlane))
        {
            vibrationSettings.NvhHardwareConfiguration.SetCalibratedValue(Math.Abs(posXAxisPlane - negXAxisPlane) / 2);
        }
    }

    private void OnConfigurationChanged()
    {
        // The null-conditional calls cover configuration changes that arrive before OnLoadSteps
        // has created the stages.
        accelerometerPosXAxisStage?.SetHardwareConfiguration(vibrationSettings.NvhHardwareConfiguration);
        _accelerometerNegXAxisStage?.SetHardwareConfiguration(vibrationSettings.NvhHardwareConfiguration);
    }

    private void OnLoadSteps(object sender, EventArgs e)
    {
        var channel = vibrationSettings.ChannelConfig.GetChannelLetter(ChannelLetter);

        // Both stages use the same channel and the Y axis, differing only in orientation; leaving
        // either stage raises Finished.
        this.accelerometerPosXAxisStage = new AccelerometerAxisStage(channel) {Name = "_accelerometerPosXAxisStage"};
        this.accelerometerPosXAxisStage.StartRequested += StartPositiveXAxisPathCalibration;
        this.accelerometerPosXAxisStage.StopRequested += EndPositiveXAxisPathCalibration;
        this.accelerometerPosXAxisStage.DefaultCalibrationChanged += AccelerometerStage_ForwardMovementForceOverridden;
        this.accelerometerPosXAxisStage.StepLeaving += RaiseFinished;
        this.accelerometerPosXAxisStage.SetHardwareConfiguration(vibrationSettings.NvhHardwareConfiguration);
        this.accelerometerPosXAxisStage.SetAxis(NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Axis.Y, AxisOrientation.Pos);

        this._accelerometerNegXAxisStage = new AccelerometerAxisStage(channel) {Name = "_accelerometerNegXAxisStage"};
        this._accelerometerNegXAxisStage.StartRequested += StartNegativeXAxisPathCalibration;
        this._accelerometerNegXAxisStage.StopRequested += EndNegativeXAxisPathCalibration;
        this._accelerometerNegXAxisStage.DefaultCalibrationChanged += AccelerometerStage_ForwardMovementForceOverridden;
        this._accelerometerNegXAxisStage.StepLeaving += RaiseFinished;
        this._accelerometerNegXAxisStage.SetHardwareConfiguration(vibrationSettings.NvhHardwareConfiguration);
        this._accelerometerNegXAxisStage.SetAxis(NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes.Axis.Y, AxisOrientation.Neg);

        var steps = new List<BaseStep>();
        steps.AddRange(new BaseStep[]
        {
            accelerometerPosXAxisStage,
            _accelerometerNegXAxisStage
        });
        this.InitializeWizardSteps(steps, NoiseVibrationHarshness.Properties.Resources.CalibrationWizardSetupTitle);
    }

    private void AccelerometerStage_ForwardMovementForceOverridden(bool overridden)
    {
        // Either stage can toggle the default calibration; the flag is mirrored onto the negative
        // stage so its stop handler also skips storing a result.
        forwardMovementForceOverridden = overridden;
        _accelerometerNegXAxisStage.IsDefaultCalibration = overridden;
    }

    private void StartNegativeXAxisPathCalibration()
    {
        calibrationProcessor = new CalibrationProcessor(captureController, vibrationSettings, ChannelLetter);
        calibrationProcessor.SetProgress += this._accelerometerNegXAxisStage.SetProgress;
        calibrationProcessor.Completed += this._accelerometerNegXAxisStage.ShowCompleted;
        calibrationProcessor.MovementDetected += this._accelerometerNegXAxisStage.ShowMovementDetected;
        calibrationProcessor.IncorrectSensorDirection += this._accelerometerNegXAxisStage.ShowIncorrectSensorDirection;

        // Three-output interfaces use a threshold three times that of other interfaces. The
        // positive pass result is passed as the reference value, so it is NaN if that pass stored
        // nothing.
        double calibrationErrorThreshold = vibrationSettings.NvhHardwareConfiguration.GetFirstConfiguration().Interface.HardwareOutputCount == 3 ? 0.195 : 0.065;
        calibrationProcessor.Start(posXAxisPlane, calibrationErrorThreshold);
    }

    private void EndNegativeXAxisPathCalibration()
    {
        if (calibrationProcessor != null)
        {
            calibrationProcessor.Stop();

            if (calibrationProcessor.HasCalibratedValue)
            {
                if (!this._accelerometerNegXAxisStage.IsDefaultCalibration)
                {
                    negXAxisPlane = calibrationProcessor.GetCalibratedValue();
                }
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            // The converter and configuration listeners are removed here as well as in OnClosed,
            // so they are also detached when the form is disposed without being closed.
            UnRegisterForConverterNotification();
            vibrationSettings.RemoveConfigurationListener(this.OnConfigurationChanged);
        }

        base.Dispose(disposing);
    }
    private IContainer components = null;

    /// <summary>
    /// Wires the Next click and LoadSteps handlers and applies the form resources; it runs before
    /// the public constructor assigns any fields.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalibrationWizard));
        this.SuspendLayout();
        // 
        // Next
        // 
        this.Next.Click += new System.EventHandler(this.OnNextClicked);
        // 
        // panelStep
        // 
        this.PanelStep.BackColor = System.Drawing.SystemColors.Control;
        resources.ApplyResources(this.PanelStep, "panelStep");
        // 
        // CalibrationWizard
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.MaximizeBox = false;
        this.Name = "CalibrationWizard";
        this.LoadSteps += new System.EventHandler(this.OnLoadSteps);
        this.ResumeLayout(false);
    }
}
