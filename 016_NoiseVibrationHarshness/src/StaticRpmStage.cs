/*
 * A wizard step for a fixed (static) rpm value. The user enters an rpm in a numeric box, and the
 * value is passed on as a double through RpmValueChanged. SetInputType decides whether the step is
 * skipped: OnShowStep passes straight through unless the static input type was chosen. While the
 * step is shown, rpm readings from a subscribed tach controller gate the prompt and the wizard's
 * Next button.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Tach;
using TSWizards;

internal class StaticRpmStage : BaseStepNoHelp, IEnableStateReceiver, ITachControllerListener, ITachInputSelector, IMoveToTabNotifier
{
    #region --- Instance fields ---

    private VehicleRpmDisplay _signalQualityControl;
    /// <summary>
    /// True means the step is skipped in OnShowStep, despite the name.
    /// </summary>
    private bool _isEnabled;
    private System.ComponentModel.IContainer components;
    private NumericUpDown _staticRPM;
    private Label label2;
    private Label label1;
    private Label lblPromptNext;

    #endregion

    #region --- Initialization ---

    public StaticRpmStage()
    {
        InitializeComponent();
        // Starts as true, so the step is skipped until SetInputType receives Static.
        _isEnabled = true;
    }

    #endregion

    #region --- Events ---

    public event Action<double> RpmValueChanged;

    #endregion

    #region --- Public methods ---

    #region -- Tach controller subscription --

    public void Subscribe(ITachController rpmController)
    {
        rpmController.AddEventListener(this);
    }

    public void Unsubscribe(ITachController rpmController)
    {
        rpmController.RemoveEventListener(this);
    }

    #endregion

    #region -- ITachControllerListener implementation --

    /// <summary>
    /// Updates the displayed rpm with the value given
    /// </summary>
    /// <param name="rpm">the value of rpm to display</param>
    public void UpdateRpm(double rpm)
    {
        _signalQualityControl.UpdateDisplayedRpmValue(rpm);

        // Only allow progress on this step if the rpm value is nonzero...
        bool qualityOk = (rpm > 0);
        // Zero or negative rpm disables Next; a positive rpm such as 1000 enables it.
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

    public void SetInputType(TachInputTypes rpmInput)
    {
        // Static gives false, which shows the step; every other input type gives true, which skips
        // it.
        _isEnabled = rpmInput != TachInputTypes.Static;
    }

    #endregion

    #region IMoveToTabNotifier

    public event Action<NVHTab> MoveToTab;

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        MoveToTab?.Invoke(tab);
    }

    #endregion

    #region -- IEnableStateReceiver --

    public void SetEnabled(bool show)
    {
        // Marshals cross-thread calls onto the UI thread once a handle exists.
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke((MethodInvoker)delegate { SetEnabled(show); });
            return;
        }

        // A cross-thread call without a handle is dropped.
        if (InvokeRequired) return;

        // Only a shown step may change the prompt or the wizard's Next state.
        if (IsVisible)
        {
            lblPromptNext.Visible = show;
            if (Wizard != null)
            {
                Wizard.NextEnabled = show;
            }
        }
    }

    #endregion
    #endregion

    #region --- Private methods ---

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        if (_isEnabled)
        {
            // Skips in the direction of travel so that going Back passes this step too.
            if (e.Direction == BaseWizard.StepDirection.Next)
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

    private void _staticRPM_ValueChanged(object sender, EventArgs e)
    {
        // Wired to the box's TextChanged, so it fires as the text changes. The decimal value,
        // limited to 0–16000 in the designer, is converted to double.
        RpmValueChanged?.Invoke((double)_staticRPM.Value);
    }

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StaticRpmStage));
        this.lblPromptNext = new System.Windows.Forms.Label();
        this._staticRPM = new System.Windows.Forms.NumericUpDown();
        this._signalQualityControl = new NoiseVibrationHarshness.Gui.VehicleRpmDisplay();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this._staticRPM)).BeginInit();
        this.SuspendLayout();
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        // 
        // _staticRPM
        // 
        resources.ApplyResources(this._staticRPM, "_staticRPM");
        this._staticRPM.Maximum = new decimal(new int[] { 16000, 0, 0, 0 });
        this._staticRPM.Name = "_staticRPM";
        this._staticRPM.Value = new decimal(new int[] { 1000, 0, 0, 0 });
        this._staticRPM.TextChanged += new System.EventHandler(this._staticRPM_ValueChanged);
        // 
        // _signalQualityControl
        // 
        resources.ApplyResources(this._signalQualityControl, "_signalQualityControl");
        this._signalQualityControl.Name = "_signalQualityControl";
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // StaticRpmStage
        // 
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this._signalQualityControl);
        this.Controls.Add(this._staticRPM);
        this.Controls.Add(this.lblPromptNext);
        this.Name = "StaticRpmStage";
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this.Controls.SetChildIndex(this._staticRPM, 0);
        this.Controls.SetChildIndex(this._signalQualityControl, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.Controls.SetChildIndex(this.label1, 0);
        this.Controls.SetChildIndex(this.Description, 0);
        ((System.ComponentModel.ISupportInitialize)(this._staticRPM)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
