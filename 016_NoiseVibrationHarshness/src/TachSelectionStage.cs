/*
 * A wizard step that asks for the tach input type. It keeps the wizard's step chain in step with
 * the selector: choosing the vehicle-type option inserts a VehicleTypeOrCategoryStage after this
 * step, and otherwise every such stage is removed. When vibration settings are supplied, it finds
 * the square-wave channel letter and sets the help text for the selected input. On Next, it writes
 * the selected interface settings into the active tach controller and raises TachInputChosen with
 * the chosen input type. It then hands over to the base step.
 */
using System;
using System.Windows.Forms;
using QuavoRix;
using MelnoZa.Common;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Gui.Wizards.Stages;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using TSWizards;
using Resources = MelnoZa.Common.Properties.Resources;

/// <summary>
/// Interrogate the user for the tach input type they are using.
/// </summary>
internal class TachSelectionStage : MelnoZa.Common.WizardSteps.BaseStepNoHelp, IEnableStateReceiver
{
    #region --- Instance fields ---

    /// <summary>
    /// Filled by _RefreshChannelConfig and used in the square-wave help text. It keeps its default
    /// value until vibration settings are supplied.
    /// </summary>
    private char _channelLetter;
    private TachSelector _tachSelector;
    /// <summary>
    /// May be null. SetVibrationSettings refreshes the channel label and help text only when it is
    /// non-null.
    /// </summary>
    private IVibrationSettings _vibrationSettings;
    private System.ComponentModel.IContainer components;
    private Label lblPromptNext;
    private Label lblChannelAHelp;

    #endregion

    #region --- Constructor ---

    public TachSelectionStage()
    {
        InitializeComponent();
        // Called before any wizard is attached. It is run again from OnWizardChanged and
        // OnShowStep once a wizard is present.
        SyncVehicleTypeStep();
        SetEnabled(true);
    }

    #endregion

    #region --- Events ---

    public event Action StepShown;

    public event Action<TachInputTypes> TachInputChosen;

    #endregion
    #region --- Properties ---

    public VibrationWizard CurrentVehicleWizard => Wizard as VibrationWizard;


    public ITachController ActiveTachController
    {
        get
        {
            // Null when the step is not hosted by a VibrationWizard.
            return CurrentVehicleWizard?.GetTachController();
        }
    }

    #endregion

    #region --- Public Methods ----

    public void SyncVehicleTypeStep()
    {
        var wizard = Wizard as VibrationWizard;

        // Proceeds only when Global.Assigned accepts both the wizard cast and the selected
        // interface.
        if (Global.Assigned(wizard, _tachSelector.SelectedVehicleCommunicationInterface))
        {
            string currentStepName = Wizard.GetStepName(this);

            // The step name is the anchor for inserting a step after this one, so nothing happens
            // without it.
            if (StringTools.IsNotEmpty(currentStepName))
            {
                if (_tachSelector.VehicleTypeRadioButtonChecked)
                {
                    // Add vehicle type or category step if it isn't already added...
                    var eventuallySubsequentStep = Wizard.GetStep(this.NextStep);
                    // Checking the immediate next step stops repeated calls from inserting
                    // duplicate stages.
                    if (eventuallySubsequentStep is VehicleTypeOrCategoryStage) return;

                    var rpmPulseCountStep =
                        new VehicleTypeOrCategoryStage(wizard.SupportedVehicleTypes,
                            _tachSelector.SelectedVehicleCommunicationInterface);

                    // Each inserted stage gets a fresh name so that it does not clash with steps
                    // already registered.
                    string uniqueStepName = VehicleTypeOrCategoryStage.GetNewUniqueStepName();
                    wizard.InsertStepAfter(currentStepName, rpmPulseCountStep, uniqueStepName);
                }
                else
                {
                    // Remove the vehicle type or category step if it is present
                    var existingNames = Wizard.GetNamesOfFirstStepThroughToLastStep();

                    // Names are collected before the loop, so removing steps does not disturb the
                    // iteration. Every matching stage in the chain is removed, not just the next
                    // one.
                    foreach (var name in existingNames)
                    {
                        var possibleVehicleTypeOrCategoryStage = Wizard.GetStep(name);

                        if (possibleVehicleTypeOrCategoryStage is VehicleTypeOrCategoryStage)
                        {
                            wizard.RemoveStepAndRelinkSurroundingSteps(name, recursive: true);
                        }
                    }
                }
            }
        }
    }

    public void SetVibrationSettings(IVibrationSettings vib)
    {
        _vibrationSettings = vib;

        if (_vibrationSettings != null)
        {
            // The channel letter must be refreshed first, because the help text for the
            // square-wave case formats it in.
            _RefreshChannelConfig();
            _HandleControlSettingsChanged(this, EventArgs.Empty);
        }
    }

    public void SetEnabled(bool show)
    {
        // Only toggles the prompt label; it does not touch the wizard's Next button.
        lblPromptNext.Visible = (show);
    }

    public void SetRpmSource(TachInputTypes tis)
    {
        _tachSelector.SetSelectedRpmSource(tis);
    }


    #endregion

    #region --- Helper methods ---
    protected override void DetachWizard()
    {
        base.DetachWizard();

        // Paired with AttachWizard so that selector changes re-sync the step chain only while a
        // wizard is attached.
        _tachSelector.ProtocolOrVehicleTypeSelectionChanged -= _tachSelector_ProtocolOrVehicleTypeSelectionChanged;
    }
    protected override void AttachWizard()
    {

        base.AttachWizard();

        _tachSelector.ProtocolOrVehicleTypeSelectionChanged += _tachSelector_ProtocolOrVehicleTypeSelectionChanged;
    }
    protected override void OnWizardChanged(QuavoRix.EventTypes.ValueChangedEventArgs<BaseWizard> e)
    {
        base.OnWizardChanged(e);
        SyncVehicleTypeStep();
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);


     if(this.Wizard is VibrationWizard wizard)
        {
            // Clears any previously chosen vehicle type each time the step is shown, then rebuilds
            // the chain from the current selection.
            wizard.VehicleType = null;

            SyncVehicleTypeStep();
        }

        StepShown?.Invoke();
    }

    

    protected override void OnNext()
    {
        // Settings are stored in the controller before listeners hear of the choice, so they see a
        // controller that is already configured.
        _tachSelector.StoreSelectedVciSettingsInTachController(ActiveTachController);

        TachInputTypes tachInputType = _tachSelector.GetSelectedRpmInput();

        // Raised before base.OnNext, so listeners such as later stages receive the input type
        // before the base step logic runs.
        _NotifyAboutTachChange(tachInputType);

        base.OnNext();
    }
   
    #endregion
    #region --- helper methods ---

    private void _RefreshChannelConfig()
    {
        int squareWaveChannelIndex = _vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetSquareWaveTachChannelIndex();
        // A negative index is clamped, so -1 is treated as channel index 0 for both the label and
        // the letter.
        squareWaveChannelIndex = squareWaveChannelIndex < 0 ? 0 : squareWaveChannelIndex;
        _tachSelector.UpdateSquareWaveChannelLabel(squareWaveChannelIndex);
        _channelLetter = ChannelConfigurationHelper.GetChannelLetter(squareWaveChannelIndex);
    }

    private void _NotifyAboutTachChange(TachInputTypes tachType)
    {
       TachInputChosen?.Invoke(tachType);
    }

    private void _HandleControlSettingsChanged(object sender, EventArgs e)
    {
        TachInputTypes tis = _tachSelector.GetSelectedRpmInput();
        switch (tis)
        {
            case TachInputTypes.OBDScan:
                lblChannelAHelp.Text = Resources.RPM_Diagnostic_Help;
                break;
            case TachInputTypes.ElectricVehicleViaObd:
                lblChannelAHelp.Text = Resources.RPM_Electric_Vehicle_Diagnostic_Help;
                break;
            case TachInputTypes.Square:
                // Formats the help resource with the letter found by _RefreshChannelConfig.
                lblChannelAHelp.Text = string.Format(Resources.RPM_SquareWave_Help, _channelLetter);
                break;
            case TachInputTypes.Static:
                lblChannelAHelp.Text = Resources.RPM_Static_Help;
                break;
            // Any other input type leaves the previous help text in place.
            default:
                break;
        }
    }

    private void _tachSelector_ProtocolOrVehicleTypeSelectionChanged(object sender, EventArgs e)
    {
        SyncVehicleTypeStep();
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TachSelectionStage));
        this.lblPromptNext = new System.Windows.Forms.Label();
        this.lblChannelAHelp = new System.Windows.Forms.Label();
        this._tachSelector = new NoiseVibrationHarshness.Gui.ChannelSetup.TachSelector();
        this.SuspendLayout();
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        // 
        // lblChannelAHelp
        // 
        resources.ApplyResources(this.lblChannelAHelp, "lblChannelAHelp");
        this.lblChannelAHelp.Name = "lblChannelAHelp";
        // 
        // tachSelector
        // 
        resources.ApplyResources(this._tachSelector, "tachSelector");
        this._tachSelector.Name = "tachSelector";
        this._tachSelector.AdaptToRunningInContextOfWizard();
        this._tachSelector.TachController = null;
        this._tachSelector.TachInputChanged += new System.EventHandler(this._HandleControlSettingsChanged);
        // 
        // TachSelectionStage
        // 
        this.Controls.Add(this._tachSelector);
        this.Controls.Add(this.lblChannelAHelp);
        this.Controls.Add(this.lblPromptNext);
        this.Name = "TachSelectionStage";
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this.Controls.SetChildIndex(this.lblChannelAHelp, 0);
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this._tachSelector, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
