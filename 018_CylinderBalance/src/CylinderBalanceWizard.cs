/*
 * Runs the cylinder balance capture as a four-step wizard: a warning, an introduction that uses
 * the capture setup, the cylinder-count step and the ripple step. The constructor builds every
 * step around one shared capture configurator and controller. The steps are registered only when
 * the base wizard raises LoadSteps. Completion of the ripple step and a click on Cancel both end
 * in SetResults, which stops capture, signals the controller's wait handle and raises Completed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CylinderBalance.SetupWizard;
using MelnoZa.Common.Capture;
using MelnoZa.Common.WizardSteps;
using Velbebex.Devices;
using TSWizards;

class CylinderBalanceWizard : BaseWizard
{
    public delegate void WizardCompletedHandler(object sender, EventArgs e);


    /// <summary>
    /// Raised with the AnalysisOptions step as sender and null EventArgs on both normal completion
    /// and cancel, so handlers cannot tell the two apart by its arguments.
    /// </summary>
    public event WizardCompletedHandler Completed;

    private readonly IntroductionStage _introductionStage;
    private readonly WarningStage _stage1Warning;
    private readonly RippleStage _rippleStage;
    private readonly AnalysisOptions _analysisOptions;
    private readonly CaptureConfigurator _captureConfigurator;
    private readonly double _expectedSampleRate;

    private readonly MelnoZa.Common.Capture.CaptureController _captureController;

    private CylinderBalance.CylinderBalance _balance;

    private IContainer components;

    public CylinderBalance.CylinderBalance Balance
    {
        get
        {
            return this._balance;
        }
        private set
        {
            this._balance = value;
        }
    }

    public CylinderBalanceWizard(CylinderBalance.CylinderBalance cylinderBalance, CaptureConfigurator captureConfigurator, MelnoZa.Common.Capture.CaptureController captureController, int numCylinders)
    {
        this.Balance = cylinderBalance;
        this._captureConfigurator = captureConfigurator;
        this._expectedSampleRate = 2.0;
        this._captureController = captureController;
        this._stage1Warning = new WarningStage();
        this._analysisOptions = new AnalysisOptions();
        this._introductionStage = new IntroductionStage(this._captureConfigurator, this._captureController);
        this._rippleStage = new RippleStage(this._captureConfigurator, this._expectedSampleRate, this._analysisOptions, this._captureController);
        this.InitializeComponent();
    }

    public void SetConverter(IConverter conv)
    {
        // The converter is replaced on the configurator object the introduction step also holds,
        // before its reset, so the reset sees the new converter.
        this._captureConfigurator.Converter = conv;
        this._introductionStage.ResetCapture();
    }

    private void InitializeWizard(object sender, EventArgs e)
    {
        WizardExtensions.InitializeWizardSteps(this, new BaseStep[]
        {
            this._stage1Warning,
            this._introductionStage,
            this._analysisOptions,
            this._rippleStage
        }, null);

        this._rippleStage.Completed += new EventHandler(this.ReviewStatus);
    }

    private void ReviewStatus(object sender, EventArgs e)
    {
        this.SetResults();
    }

    private void WizardCanceled(object sender, EventArgs e)
    {
        this.SetResults();
    }

    private void SetResults()
    {
        this._captureController.Stop();
        // Capture is stopped before the wait handle is set, so anything waiting on the handle
        // resumes only after Stop has returned.
        this._captureController.SetWaitHandle();

        // Copying the delegate to a local before the null check keeps a handler removed on another
        // thread from causing a null invocation.
        var handle = this.Completed;
        if (handle == null)
            return;
        handle(this._analysisOptions, null);
    }

    private void OnHelpClick(object sender, EventArgs e)
    {
        MelnoZa.Common.MelnoZaHelp.ShowHelp(this, "cylinder_balance_wizard.htm");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CylinderBalanceWizard));
        base.SuspendLayout();
        this._helpButton.Click += new EventHandler(this.OnHelpClick);
        this.Cancel.Click += new EventHandler(this.WizardCanceled);
        this.PanelStep.BackColor = System.Drawing.SystemColors.Control;
        resources.ApplyResources(this.PanelStep, "panelStep");
        resources.ApplyResources(this, "$this");
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = "CylinderBalanceWizardBase";
        base.ShowIcon = false;
        this.Title = "";
        base.LoadSteps += new EventHandler(this.InitializeWizard);
        base.ResumeLayout(false);
    }
}
