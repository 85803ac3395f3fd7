/*
 * A wizard step that collects several block-capture analyses and judges them against fixed limits.
 * ShowStep2, hooked to ShowStep, reconfigures capture at the given sensitivity, registers
 * DoStepAnalysis, disables Next and resets the collected results. Each callback analyses channel 0
 * and an optional channel 1, stores at most six converted results, and runs EvaluateResults on the
 * UI thread. That method advances the progress bar and, at 100, either enables Next or shows
 * Retry. Retry restarts collection on the running capture. Back and Finish stop capture, and
 * Finish also raises Completed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CylinderBalance;
using CylinderBalance.Properties;
using MelnoZa.Common.Capture;
using Velbebex.Common;
using TSWizards;

internal sealed class RippleStage : BaseStep
{
    /// <summary>
    /// Progress is count * 100 / 6 with integer division, so counts 1 to 6 give 16, 33, 50, 66, 83
    /// and 100.
    /// </summary>
    private const int MaxNumberOfMeasurements = 6;
    private readonly CaptureConfigurator _converterHelper;
    private readonly double _excepctedSelectedSensitivty;
    private readonly CaptureController _captureController;
    private readonly AnalysisOptions _cylinderBalanceCfg;
    /// <summary>
    /// Filled by DoStepAnalysis, cleared by ShowStep2 and RetryButton_Click, and read by
    /// EvaluateResults.
    /// </summary>
    private readonly List<ResultConverter.AnalysisResult> _measuredValues = new List<ResultConverter.AnalysisResult>();
    /// <summary>
    /// Gate for DoStepAnalysis: true while collecting, false once a verdict is shown.
    /// </summary>
    private bool _measureFlag;
    private System.ComponentModel.IContainer _components;
    private ProgressBar _progressBar;
    private Label _topLabel;
    private Button _retryButton;
    private Label _bottomLabel;

    public RippleStage(CaptureConfigurator converterHelper, double selectedSensitivity, AnalysisOptions cylinderBalanceCfg, CaptureController captureController)
    {
        _converterHelper = converterHelper;
        _excepctedSelectedSensitivty = selectedSensitivity;
        _captureController = captureController;
        _cylinderBalanceCfg = cylinderBalanceCfg;
        InitializeComponent();
        _topLabel.Text = Resources.SignalStrengthCheckingCompatibility;
        _bottomLabel.Text = string.Empty;
    }

    public event EventHandler Completed;

    protected override void OnBack()
    {
        FinishSignalCapture();
        base.OnBack();
    }

    protected override void OnFinish()
    {
        FinishSignalCapture();
        // Raised with null sender and args, after capture has been stopped.
        Completed?.Invoke(null, null);
        base.OnFinish();
    }

    private void ShowStep2(object sender, ShowStepEventArgs e)
    {
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Show Step 2", true);
        ConfigureDevice();
        Wizard.NextEnabled = false;
        _retryButton.Visible = false;
        _bottomLabel.TextAlign = ContentAlignment.MiddleLeft;
        _measuredValues.Clear();
        _measureFlag = true;
        UpdateProgressBar();
    }

    /// <summary>
    /// When no converter is reported, nothing changes. Configuration failures are traced and
    /// swallowed, leaving capture as it was.
    /// </summary>
    private void ConfigureDevice()
    {
        try
        {
            if (_captureController.CheckConverter)
            {
                _captureController.Stop();
                _converterHelper.ConfigureBlockCapture(_excepctedSelectedSensitivty);
                _captureController.SetSignalHistoryUpdateCallBack(DoStepAnalysis);
                _captureController.Start();
            }
        }
        catch (Exception exception)
        {
            Tracer.WriteException( System.Diagnostics.TraceLevel.Info, "Exception Configuring Device", exception, true);
        }
    }

    private void DoStepAnalysis(BrivaVik.Signals.Signal[] signalsArray)
    {
        // Callbacks arriving after evaluation are ignored until Retry or a new ShowStep sets the
        // flag again.
        if (!_measureFlag)
        {
            return;
        }

        // Converts one signal per channel the controller reports, so signalsArray must hold at
        // least that many.
        BrivaVik.Signals.SignalS[] signals = new BrivaVik.Signals.SignalS[_captureController.NumberOfChannels];
        for (int i = 0; i < _captureController.NumberOfChannels; i++)
        {
            signals[i] = BrivaVik.Signals.SignalS.Convert(signalsArray[i]);
        }

        try
        {
            CylinderAnalyzer cylinderBalanceElectricityPowerChecker = new CylinderAnalyzer(InputSignal.BatteryAcRipple, AnalysisOptions.CylinderCount);
            // A second channel is passed only when the controller reports more than one; otherwise
            // the data signal is null.
            var signalS = _captureController.NumberOfChannels > 1 ? signals[1] : null;
            var dataSignal = signalS;
            CylinderBalanceAnalyzeArgs cylinderBalanceAnalyzeArgs = new CylinderBalanceAnalyzeArgs(signals[0], dataSignal, Velbebex.Automotive.TriggerTypes.None, AnalysisOptions.CylinderCount);
            var cylinderBalanceResults = cylinderBalanceElectricityPowerChecker.Analyze(cylinderBalanceAnalyzeArgs);

            ResultConverter.AnalysisResult data = ResultConverter.ConvertToProperResultType(cylinderBalanceResults);
            // Extra callbacks that arrive before the flag clears are not stored but still trigger
            // evaluation.
            if (_measuredValues.Count < MaxNumberOfMeasurements)
            {
                _measuredValues.Add(data);
            }

            if (InvokeRequired)
            {
                // Invoke is synchronous, so the callback waits for EvaluateResults to finish.
                Invoke(new Action(EvaluateResults));
            }
            else
            {
                EvaluateResults();
            }
        }
        catch (Exception)
        {
            // A failed analysis drops that sample and only repaints the form on the UI thread.
            this.Invoke((MethodInvoker)this.Refresh);
        }
    }

    private void EvaluateResults()
    {
        // Continues only once six results give progress 100.
        if (UpdateProgressBar() < 100)
        {
            return;
        }

        // Cleared first so that further callbacks stop adding results while the verdict is shown.
        _measureFlag = false;
        List<ResultConverter.AnalysisResult> cylinderBalanceResults = new List<ResultConverter.AnalysisResult>(_measuredValues);
        // Pass needs the largest TotalAcLevelDcAverage below 4.0 and the smallest
        // RippleYAxisOffset above 0.5. For example, 3.2 and 0.7 pass, while 4.0 fails because the
        // comparisons are strict.
        double maxRippleFrequencyDcAverage = cylinderBalanceResults.Select(x => x.BatteryAcRippleStep.TotalAcLevelDcAverage).Max();
        double minRippleFrequencyDcAverage = cylinderBalanceResults.Select(x => x.RippleYAxisOffset).Min();
        
        // if result is => OK
        if (maxRippleFrequencyDcAverage < 4.0 && minRippleFrequencyDcAverage > 0.5)
        {
            Wizard.NextEnabled = true;
            _retryButton.Visible = false;
            _topLabel.Text = Resources.SignalStrengthComplete;
            _bottomLabel.TextAlign = ContentAlignment.MiddleCenter;
            _bottomLabel.Text = Resources.SignalStrengthPleaseClickFinishToContinue;
        }
        else 
        {
            // if result is Not OK
            _retryButton.Visible = true;
            _topLabel.Text = Resources.SignalStrengthInconsistentResults;
            _bottomLabel.Text = string.Format("{0}\n - {1}\r - {2}", Resources.SignalStrengthUnableToMaintainSync, Resources.SignalStrengthIncreasingElectricalLoad, Resources.MessagePlaceConnectorsCloseToAlternator);
        }

        Refresh();
    }

    /// <summary>
    /// Capture keeps running from ShowStep2; only the state is reset, so the next six callbacks
    /// form a fresh set.
    /// </summary>
    private void RetryButton_Click(object sender, EventArgs e)
    {
        _measuredValues.Clear();
        _measureFlag = true;
        _retryButton.Visible = false;
        _topLabel.Text = Resources.SignalStrengthCheckingCompatibility;
        _bottomLabel.Text = string.Empty;
        UpdateProgressBar();
    }

    private int UpdateProgressBar()
    {
        // For example, 4 results give 400 / 6 = 66.
        int progress = (_measuredValues.Count * 100) / MaxNumberOfMeasurements;
        // Returns the assigned value, which EvaluateResults compares with 100.
        return _progressBar.Value = progress;
    }

    /// <summary>
    /// Acts only when a converter is reported. It stops capture and then has the controller set its
    /// wait handle.
    /// </summary>
    private void FinishSignalCapture()
    {
        if (_captureController.CheckConverter)
        {
            _captureController.Stop();
            _captureController.SetWaitHandle();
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
    /// Besides the layout, this sets StepTitle and subscribes ShowStep2 to ShowStep, so the
    /// subscription exists from construction.
    /// </summary>
    private void InitializeComponent()
    {
        _components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(RippleStage));
        _progressBar = new ProgressBar();
        _topLabel = new Label();
        _retryButton = new Button();
        _bottomLabel = new Label();
        SuspendLayout();
        resources.ApplyResources(Description, "Description");
        resources.ApplyResources(_progressBar, "_progressBar");
        _progressBar.Name = "_progressBar";
        resources.ApplyResources(_topLabel, "_topLabel");
        _topLabel.Name = "_topLabel";
        resources.ApplyResources(_retryButton, "_retryButton");
        _retryButton.Name = "_retryButton";
        _retryButton.UseVisualStyleBackColor = true;
        _retryButton.Click += RetryButton_Click;
        resources.ApplyResources(_bottomLabel, "_bottomLabel");
        _bottomLabel.Name = "_bottomLabel";
        Controls.Add(_bottomLabel);
        Controls.Add(_retryButton);
        Controls.Add(_topLabel);
        Controls.Add(_progressBar);
        Name = "RippleStage";
        resources.ApplyResources(this, "$this");
        StepTitle = Resources.Stage2SignalQuality;
        ShowStep += new ShowStepEventHandler(ShowStep2);
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(_progressBar, 0);
        Controls.SetChildIndex(_topLabel, 0);
        Controls.SetChildIndex(_retryButton, 0);
        Controls.SetChildIndex(_bottomLabel, 0);
        ResumeLayout(false);
    }
}
