/*
 * A wizard step that shows a live DC voltage reading and flags a low value. Showing the step stops
 * capture, hands the controller a shared auto-reset wait handle, switches to DC capture in
 * latest-data mode, then registers CheckBatteryVoltage and starts capture. Each callback averages
 * the first channel and marshals the volts to the UI thread, where the multimeter display and the
 * low-voltage warning are updated. Leaving by Next or Finish stops capture and blocks on that wait
 * handle.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CylinderBalance.Properties;
using MelnoZa.Common.Capture;
using Velbebex.Automotive;
using Velbebex.Automotive.Signal_Measurements;
using Velbebex.Common;
using TSWizards;

internal class IntroductionStage : BaseStep
{
    // ReSharper disable once InconsistentNaming
    private const double Threshold = 5.0;
    /// <summary>
    /// Static, so every instance shares one event. As an AutoResetEvent, each WaitOne in
    /// FinishSignalCapture consumes one signal.
    /// </summary>
    private static readonly EventWaitHandle WaitHandle = new AutoResetEvent(false);
    private readonly CaptureConfigurator _converterHelper;
    private readonly CaptureController _captureController;
    /// <summary>
    /// True only while the step is shown. ConfigureDevice starts capture only when it is set.
    /// </summary>
    private bool _canObserveSignal;
    private System.ComponentModel.IContainer _components;
    private Label _label5;
    private Label _label2;
    private Label _label3;
    private Label _label4;
    private Label _label6;
    private Label _label7;
    private Label _labelBattery;
    private Label _labelStartEngine;
    private Label _labelSwitchOnHeadlights;
    private Label _labelVoltageToLow;
    private Label _label8;
    private Label _label9;
    private Label _labelGarrarioNotConnected;
    private Label _label10;
    private MelnoZa.Common.Controls.MultimeterDisplay.MultimeterDisplay _multimeterDisplay;

    public IntroductionStage(CaptureConfigurator converterHelper, CaptureController captureController)
    {
        _converterHelper = converterHelper;
        _captureController = captureController;
        InitializeComponent();
        _labelVoltageToLow.Visible = false;
    }

    protected override CreateParams CreateParams
    {
        get
        {
            var createParams = base.CreateParams;
            // 0x02000000 is the Win32 WS_EX_COMPOSITED extended style, which paints the form and
            // its children composited to reduce flicker during the frequent multimeter refreshes.
            createParams.ExStyle = createParams.ExStyle | 0x02000000;
            return createParams;
        }
    }

    /// <summary>
    /// Does nothing when the converter is disconnected, so the not-connected label keeps whatever
    /// visibility it had. Capture is stopped before being reconfigured.
    /// </summary>
    public void ResetCapture()
    {
        if (_converterHelper.IsConnected)
        {
            _captureController.Stop();
            _captureController.WaitHandle = WaitHandle;
            _converterHelper.ConfigureDcCapture();
            _captureController.CurrentCaptureMode = CaptureController.CaptureMode.LatestData;
            ConfigureDevice(_canObserveSignal);
            _labelGarrarioNotConnected.Visible = false;
        }
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        // Set before ResetCapture so that ConfigureDevice starts the voltage callback.
        _canObserveSignal = true;
        ResetCapture();
        base.OnShowStep(e);
    }

    protected override void OnNext()
    {
        // Cleared first so that a later ResetCapture cannot restart observation.
        _canObserveSignal = false;
        FinishSignalCapture();
        base.OnNext();
    }

    protected override void OnFinish()
    {
        FinishSignalCapture();
        base.OnFinish();
    }

    private void ConfigureDevice(bool enableObserver)
    {
        if (_converterHelper.IsConnected)
        {
            if (enableObserver)
            {
                _captureController.SetSignalHistoryUpdateCallBack(CheckBatteryVoltage);
                _captureController.Start();
            }
        }
    }

    private void CheckBatteryVoltage(BrivaVik.Signals.Signal[] signalsArray)
    {
        // Only channel 0 is used.
        double volts = DC_Average.Measurement(BrivaVik.Signals.SignalF.Convert(signalsArray[0]));
        try
        {
            // The display is updated only through Invoke, that is, when the callback arrives off
            // the UI thread.
            if (InvokeRequired)
            {
                Invoke(new VoltageUpdateCallback(UpdateMultimeter), volts);
            }
        }
        catch (Exception)
        {
            // Exceptions from the marshalled call are traced and swallowed so they do not
            // propagate into the capture callback.
            Tracer.WriteLine(TraceLevel.Info, "Error this should not happen when device is closed correctly", true);
        }
    }

    private delegate void VoltageUpdateCallback(double voltage);

    private void UpdateMultimeter(double voltage)
    {
        _multimeterDisplay.SetVoltage(voltage);
        _labelVoltageToLow.Visible = voltage < Threshold;
        Refresh();
    }

    /// <summary>
    /// Acts only when the controller reports a converter. It blocks the calling thread until the
    /// shared handle is signalled.
    /// </summary>
    private void FinishSignalCapture()
    {
        if (_captureController.CheckConverter)
        {
            _captureController.Stop();
            WaitHandle.WaitOne();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_components != null)
            {
                _components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Each SetChildIndex(…, 0) moves a control to the front of the z-order, so the last one set
    /// ends up frontmost.
    /// </summary>
    private void InitializeComponent()
    {
        _components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(IntroductionStage));
        _labelBattery = new Label();
        _labelStartEngine = new Label();
        _labelSwitchOnHeadlights = new Label();
        _label5 = new Label();
        _label2 = new Label();
        _label3 = new Label();
        _label4 = new Label();
        _label6 = new Label();
        _label7 = new Label();
        _multimeterDisplay = new MelnoZa.Common.Controls.MultimeterDisplay.MultimeterDisplay();
        _labelVoltageToLow = new Label();
        _label8 = new Label();
        _label9 = new Label();
        _label10 = new Label();
        _labelGarrarioNotConnected = new Label();
        SuspendLayout();
        resources.ApplyResources(Description, "Description");
        resources.ApplyResources(_labelBattery, "labelBattery");
        _labelBattery.Name = "labelBattery";
        resources.ApplyResources(_labelStartEngine, "labelStartEngine");
        _labelStartEngine.Name = "labelStartEngine";
        resources.ApplyResources(_labelSwitchOnHeadlights, "labelSwitchOnHeadlights");
        _labelSwitchOnHeadlights.Name = "labelSwitchOnHeadlights";
        _label5.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(_label5, "label5");
        _label5.MaximumSize = new Size(0, 2);
        _label5.Name = "label5";
        resources.ApplyResources(_label2, "label2");
        _label2.Name = "label2";
        resources.ApplyResources(_label3, "label3");
        _label3.Name = "label3";
        _label4.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(_label4, "label4");
        _label4.MaximumSize = new Size(0, 2);
        _label4.Name = "label4";
        resources.ApplyResources(_label6, "label6");
        _label6.Name = "label6";
        _label7.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(_label7, "label7");
        _label7.MaximumSize = new Size(0, 2);
        _label7.Name = "label7";
        _multimeterDisplay.BackColor = Color.Gray;
        _multimeterDisplay.BorderStyle = BorderStyle.FixedSingle;
        _multimeterDisplay.ColorThresholdFailed = Color.Red;
        _multimeterDisplay.ColorThresholdPassed = Color.Green;
        resources.ApplyResources(_multimeterDisplay, "multimeterDisplay1");
        _multimeterDisplay.Name = "multimeterDisplay1";
        resources.ApplyResources(_labelVoltageToLow, "labelVoltageToLow");
        _labelVoltageToLow.ForeColor = Color.Crimson;
        _labelVoltageToLow.MaximumSize = new Size(220, 0);
        _labelVoltageToLow.Name = "labelVoltageToLow";
        resources.ApplyResources(_label8, "label8");
        _label8.Name = "label8";
        _label9.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(_label9, "label9");
        _label9.MaximumSize = new Size(0, 2);
        _label9.Name = "label9";
        resources.ApplyResources(_label10, "label10");
        _label10.Name = "label10";
        resources.ApplyResources(_labelGarrarioNotConnected, "labelGarrarioNotConnected");
        _labelGarrarioNotConnected.ForeColor = Color.Crimson;
        _labelGarrarioNotConnected.Name = "labelGarrarioNotConnected";
        Controls.Add(_labelGarrarioNotConnected);
        Controls.Add(_label10);
        Controls.Add(_label8);
        Controls.Add(_label9);
        Controls.Add(_labelVoltageToLow);
        Controls.Add(_multimeterDisplay);
        Controls.Add(_label6);
        Controls.Add(_label7);
        Controls.Add(_label3);
        Controls.Add(_label4);
        Controls.Add(_label2);
        Controls.Add(_label5);
        Controls.Add(_labelSwitchOnHeadlights);
        Controls.Add(_labelBattery);
        Controls.Add(_labelStartEngine);
        DoubleBuffered = true;
        Name = "IntroductionStage";
        resources.ApplyResources(this, "$this");
        Controls.SetChildIndex(_labelStartEngine, 0);
        Controls.SetChildIndex(_labelBattery, 0);
        Controls.SetChildIndex(_labelSwitchOnHeadlights, 0);
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(_label5, 0);
        Controls.SetChildIndex(_label2, 0);
        Controls.SetChildIndex(_label4, 0);
        Controls.SetChildIndex(_label3, 0);
        Controls.SetChildIndex(_label7, 0);
        Controls.SetChildIndex(_label6, 0);
        Controls.SetChildIndex(_multimeterDisplay, 0);
        Controls.SetChildIndex(_labelVoltageToLow, 0);
        Controls.SetChildIndex(_label9, 0);
        Controls.SetChildIndex(_label8, 0);
        Controls.SetChildIndex(_label10, 0);
        Controls.SetChildIndex(_labelGarrarioNotConnected, 0);
        ResumeLayout(false);
        PerformLayout();
    }
}
