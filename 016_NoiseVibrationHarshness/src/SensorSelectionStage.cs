/*
 * A wizard step that lets the user pick the sensor type for the first NVH box from a drop-down.
 * After SetVibrationSettings is called, each showing works out whether channel '1' is an IEPE
 * input and asks the sensor interface manager which sensors are available. It rebinds the
 * drop-down only when that list has changed or a refresh was requested, then reselects the sensor
 * already held in the hardware configuration. Picking an entry raises SensorSelected with box
 * index 0. RequestRefresh forces a rebind by re-running the show logic.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TSWizards;
using MelnoZa.Common.WizardSteps;
using Velbebex.Devices;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;

class SensorSelectionStage : BaseStepNoHelp, IMoveToTabNotifier
{
    public bool IsReady { get; private set; }

    /// <summary>
    /// Outsiders can only set this flag. It forces the next OnShowStep to rebind the drop-down and
    /// is cleared once that rebind happens.
    /// </summary>
    public bool RefreshRequested { private get; set; }

    #region Constructor/Destructor code

    /// <summary>
    /// Constructor
    /// </summary>
    public SensorSelectionStage()
    {
        InitializeComponent();
    }
    #endregion

    #region Event handlers/Delegates

    private IVibrationSettings vibrationSettings;

    /// <summary>
    /// Call this before the step is shown, because OnShowStep reads vibrationSettings without a
    /// null check. The call also connects drop-down selection changes to SensorSelected.
    /// </summary>
    public void SetVibrationSettings(IVibrationSettings settings)
    {
        vibrationSettings = settings;
        _sensorTypeDropDown.SelectedIndexChanged += HandleSensorTypeSelected;
    }

    public event Action<int, SensorInput> SensorSelected;
    public event Action<NVHTab> MoveToTab;

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        MoveToTab?.Invoke(tab);
    }

    public void RequestRefresh()
    {
        RefreshRequested = true;
        // The show logic is run directly with a Back direction rather than going through the
        // wizard, and the flag set just above guarantees a rebind.
        OnShowStep(new ShowStepEventArgs(BaseWizard.StepDirection.Back));
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        var channelIndex = vibrationSettings.ChannelConfig.GetChannelIndex('1');
        var hasIepe = false;

        // hasIepe becomes true only if the converter reports IEPE support and lists channel '1''s
        // index among its IEPE channels; any other converter leaves it false.
        if (vibrationSettings.Converter is IDeviceSeriesSupportsIEPE deviceSeriesSuppportsIepe)
        {
            hasIepe = deviceSeriesSuppportsIepe.IEPEChannelIndexes.Contains(channelIndex);
        }

        var nvhBehaviour = vibrationSettings.ChannelConfig.ConfigurationBehaviour;
        var boxList = nvhBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorList(0);

        // The available sensors come from the first entry of box 0's default list, so an empty
        // list would throw here.
        var sensors = nvhBehaviour.SensorInterfaceManager.GetAvailableSensors(boxList[0].Item1, hasIepe);

        string currentSensorName = null;
        // With no box configurations, currentSensorName stays null and the current selection is
        // left untouched.
        if (vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count >= 1)
            currentSensorName = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[0].Sensor.Name;
        

        // Items are compared to the new list in order, using default equality. An identical list
        // skips the rebind, so the user's current selection and the DataSource are not reset.
        if (RefreshRequested || !_sensorTypeDropDown.Items.OfType<SensorInput>().ToList().SequenceEqual(sensors))
        {
            // Assigning DataSource can change SelectedIndex, which goes through
            // HandleSensorTypeSelected and may raise SensorSelected before the saved sensor is
            // reselected below.
            _sensorTypeDropDown.DataSource = sensors;
            _sensorTypeDropDown.DisplayMember = "Name";
            RefreshRequested = false;   
        }            
        
        SetSelectedSensorDevice(currentSensorName);
        
        InvokeMoveToTabEvent(NVHTab.Setup);
    }

    protected override bool CheckWizardViability()
    {
        // The wizard treats this step as usable only when settings exist and have a converter.
        return vibrationSettings != null && vibrationSettings.Converter != null;
    }

    private void HandleSensorTypeSelected(object sender, EventArgs e)
    {
        if (SensorSelected != null)
        {
            // The as cast yields null when nothing is selected, so subscribers can receive a null
            // sensor for box 0.
            var selection = _sensorTypeDropDown.SelectedItem as SensorInput;
            SensorSelected(0, selection);
        }
    }

    private void SetSelectedSensorDevice(string currentSensorName)
    {
        if(currentSensorName != null)
        {
            // A linear scan by Name where the first match wins. If no item matches, SelectedIndex
            // keeps its previous value. For example, with items A, B, C and the name "B", index 1
            // is selected.
            for (int i = 0; i < _sensorTypeDropDown.Items.Count; ++i)
            {
                var sensor = (SensorInput)(_sensorTypeDropDown.Items[i]);
                if (sensor.Name == currentSensorName)
                {
                    _sensorTypeDropDown.SelectedIndex = i;
                    break;
                }
            }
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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SensorSelectionStage));
        this.label2 = new Label();
        this.lblPromptNext = new Label();
        this._sensorTypeDropDown = new ComboBox();
        this._sensorTypeLabel = new Label();
        this.SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(this.Description, "Description");
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        // 
        // _sensorTypeDropDown
        // 
        this._sensorTypeDropDown.FormattingEnabled = true;
        resources.ApplyResources(this._sensorTypeDropDown, "_sensorTypeDropDown");
        this._sensorTypeDropDown.Name = "_sensorTypeDropDown";
        // 
        // _sensorTypeLabel
        // 
        resources.ApplyResources(this._sensorTypeLabel, "_sensorTypeLabel");
        this._sensorTypeLabel.Name = "_sensorTypeLabel";
        // 
        // SensorStage
        // 
        this.Controls.Add(this._sensorTypeLabel);
        this.Controls.Add(this._sensorTypeDropDown);
        this.Controls.Add(this.lblPromptNext);
        this.Controls.Add(this.label2);
        this.Name = "SensorStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this.Controls.SetChildIndex(this._sensorTypeDropDown, 0);
        this.Controls.SetChildIndex(this._sensorTypeLabel, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    #region Private Fields

    private IContainer components;
    private Label label2;
    private ComboBox _sensorTypeDropDown;
    private Label _sensorTypeLabel;
    private Label lblPromptNext;
    #endregion
}
