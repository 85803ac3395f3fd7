/*
 * A wizard step for square-wave tach input. It shows live rpm from a tach controller and lets the
 * user set pulses per revolution, which it passes on through RpmValueChanged. SetInputType stores
 * the chosen tach type, and OnShowStep uses it to either show the step or skip it in the direction
 * of travel. Once subscribed, the controller calls UpdateRpm, and each reading sets whether the
 * "next" prompt and the wizard's Next button are enabled.
 */
using System;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Tach;
using TSWizards;

internal class SquareWaveRpmStage : MelnoZa.Common.WizardSteps.BaseStepNoHelp, IMoveToTabNotifier, ITachInputSelector, IEnableStateReceiver, ITachControllerListener
{
    #region --- Instance fields ---

    private RPMPulsesPerRev _rpmPulsesPerRev;
    private VehicleRpmDisplay _signalQualityControl;
    /// <summary>
    /// Set by SetInputType. OnShowStep compares it with Square on every show to decide between
    /// showing and skipping.
    /// </summary>
    private TachInputTypes _tachInputType;
    private System.ComponentModel.IContainer components;
    private Label label2;
    private Label lblPromptNext;

    #endregion

    #region --- Initialization ---

    public SquareWaveRpmStage()
    {
        InitializeComponent();

        // Tell the rpm visualizer when the user changes the number of pulses per rev
        _rpmPulsesPerRev.ValueChanged += _rpmPulsesPerRev_ValueChanged;
    }

    #endregion

    #region --- Events ---

    public event Action<double> RpmValueChanged; // fired when user changes number of pulses per revolution

    #endregion

    #region IMoveToTabNotifier

    public event Action<NVHTab> MoveToTab;

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        MoveToTab?.Invoke(tab);
    }

    #endregion

    #region --- Public methods ---

    #region -- ITachInputSelector --

    public void SetInputType(TachInputTypes rpmInput)
    {
        _tachInputType = rpmInput;
    }

    #endregion

    #region -- ITachControllerListener implementation --

    /// <summary>
    /// Updates the displayed rpm with the value given
    /// </summary>
    /// <param name="rpm">the value of rpm to display</param>
    public void UpdateRpm(double rpm)
    {
        // The rpm is displayed even when the step is hidden; only the enable state below is
        // guarded by visibility.
        _signalQualityControl.UpdateDisplayedRpmValue(rpm);

        // Only allow progress on this step if the rpm value is nonzero...
        bool qualityOk = (rpm > 0);
        // Zero or negative rpm disables Next and hides the prompt. A reading of 850 enables both.
        SetEnabled(qualityOk);
    }

    public void UpdateRoadSpeed(VehicleSpeed roadSpeed)
    {
        // Nothing to do here...
    }

    public void UpdateGear(int gear)
    {
        // Nothing to do here...
    }

    #endregion

    #region -- IEnableStateReceiver --

    public void SetEnabled(bool show)
    {
        // Tach updates may arrive off the UI thread, so the call is re-queued on the UI thread
        // through BeginInvoke.
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke((MethodInvoker) delegate { SetEnabled(show); });
            return;
        }
        // A cross-thread call before the handle exists cannot be marshalled, so that update is
        // dropped.
        if (InvokeRequired) return;
        // A skipped step must not drive the wizard's Next button.
        if (!this.IsVisible) return;
        lblPromptNext.Visible = show;
        if (Wizard != null)
        {
            Wizard.NextEnabled = show;
        }
    }

    #endregion

    #region -- IEngineRpmControllerListener --

    internal void Subscribe(ITachController rpmController)
    {
        rpmController.AddEventListener(this);
    }

    internal void Unsubscribe(ITachController rpmController)
    {
        rpmController.RemoveEventListener(this);
    }

    #endregion

    #endregion

    #region --- Private methods ---

    #region Events

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        // IsVisible is recomputed each time the step is shown, so a changed tach type takes effect
        // on the next visit.
        IsVisible = _tachInputType == TachInputTypes.Square;

        if (IsVisible == false)
        {
            // Skipping continues in the user's direction of travel, so going Back never lands on
            // this hidden step.
            if(e.Direction == BaseWizard.StepDirection.Next)
            {
                Wizard.MoveNext();
            }
            else
            {
                Wizard.MoveBack();
            }
            return;
        }

        InvokeMoveToTabEvent(NVHTab.Setup);
    }

    private void _rpmPulsesPerRev_ValueChanged(double newRpmPulsesPerRev)
    {
        // Notify anyone who is interested that the number of pulses per revolution has changed
        RpmValueChanged?.Invoke(newRpmPulsesPerRev);
    }

    #endregion

    #endregion

    #region --- Designer ---

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SquareWaveRpmStage));
        this.label2 = new System.Windows.Forms.Label();
        this._signalQualityControl = new NoiseVibrationHarshness.Gui.VehicleRpmDisplay();
        this._rpmPulsesPerRev = new NoiseVibrationHarshness.Gui.ChannelSetup.RPMPulsesPerRev();
        this.lblPromptNext = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // _signalQualityControl
        // 
        resources.ApplyResources(this._signalQualityControl, "_signalQualityControl");
        this._signalQualityControl.Name = "_signalQualityControl";
        // 
        // _rpmPulsesPerRev
        // 
        resources.ApplyResources(this._rpmPulsesPerRev, "_rpmPulsesPerRev");
        this._rpmPulsesPerRev.Name = "_rpmPulsesPerRev";
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        // 
        // SquareWaveRpmStage
        // 
        this.Controls.Add(this.lblPromptNext);
        this.Controls.Add(this._rpmPulsesPerRev);
        this.Controls.Add(this.label2);
        this.Controls.Add(this._signalQualityControl);
        this.Name = "SquareWaveRpmStage";
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this._signalQualityControl, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.Controls.SetChildIndex(this._rpmPulsesPerRev, 0);
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
