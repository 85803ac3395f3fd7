/*
 * A wizard step that shows sensor placement guidance inside a panel. The host must call
 * SetVibrationSettings before the step is shown. Each time the step is shown, it requests the
 * Setup tab and clears the panel. It then fills the panel with either the three-axis placement
 * control or the standard one, which receives the settings. Finishing the wizard from this step
 * raises Finished before the base finish logic runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.Wizards.Stages.Controls;
using NoiseVibrationHarshness.VibrationSettings;

class SensorPlacementStage : BaseStepNoHelp, IMoveToTabNotifier
{
    /// <summary>
    /// Dereferenced without a null check in OnShowStep, so it must be assigned before the step is
    /// first shown.
    /// </summary>
    private IVibrationSettings _vibrationSettings;

    public event Action<NVHTab> MoveToTab;

    #region Constructor/Destructor code

    /// <summary>
    /// Constructor
    /// </summary>
    public SensorPlacementStage()
    {
        InitializeComponent();
    }

    public event EventHandler Finished;
    
    protected override CreateParams CreateParams
    {
        get
        {
            var createParams = base.CreateParams;
            // The extra bit is ORed into the extended style, so every style bit set by the base
            // class is kept.
            createParams.ExStyle |= 0x02000000;
            return createParams;
        }
    }

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        MoveToTab?.Invoke(tab);
    }

    #endregion
    #region Event handlers/Delegates

    internal void SetVibrationSettings(IVibrationSettings settings)
    {
        _vibrationSettings = settings;
    }
    
    protected override void OnFinish()
    {
        // Handlers receive a null sender and null event args, so they cannot use either to
        // identify the source.
        Finished?.Invoke(null, null);
        base.OnFinish();
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        InvokeMoveToTabEvent(NVHTab.Setup);
        // The panel is rebuilt on every showing, so a sensor setup changed on another step is
        // picked up whenever this step is revisited.
        panel.Controls.Clear();
        if (_vibrationSettings.NvhHardwareConfiguration.SensorSetup == NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.SensorSetup.ThreeAxis)
        {
            // The three-axis control is given no vibration settings; only the other branch passes
            // them on.
            var control = new ThreeAxisSensorPlacementStageControl();
            panel.Controls.Add(control);
        }
        else
        {
            var control = new SensorPlacementStageControl();
            control.SetVibrationSettings(_vibrationSettings);
            panel.Controls.Add(control);
        }
    }

    #region Idisposable members


    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #endregion

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SensorPlacementStage));
        this.lblPromptNext = new Label();
        this.panel = new Panel();
        this.SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(this.Description, "Description");
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        // 
        // panel
        // 
        resources.ApplyResources(this.panel, "panel");
        this.panel.Name = "panel";
        // 
        // SensorPlacementStage
        // 
        this.Controls.Add(this.panel);
        this.Controls.Add(this.lblPromptNext);
        this.Name = "SensorPlacementStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this.panel, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    #region Private Fields

    private IContainer components;
    private Label lblPromptNext;
    private Panel panel;
    #endregion
}
