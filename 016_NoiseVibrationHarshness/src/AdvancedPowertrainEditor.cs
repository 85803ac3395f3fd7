/*
 * Edits a vehicle powertrain by binding the control's inputs to a VehicleSelectionViewModel
 * through one root BindingSource, with chained sources feeding the make, model, model code, engine
 * code and transmission code lists. When the user commits a choice in one of these combo boxes, it
 * is written into the view model. The view model's PropertyChanged events then switch selection
 * combos, gear ratio inputs and the road speed warning on or off. The control also builds three
 * wizard stage views over the view model's sub-editors, saves and restores the make/model/code
 * indices and a gear number as XML, and tracks a VCI communication handler to enable the PID
 * configuration button. ViewModel must be assigned before any handler or wizard method runs, and
 * DisposeWizardStages undoes what GetWizardStages set up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using TSWizards;
using Microsoft.Extensions.DependencyInjection;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using Velbebex.Automotive.OBD;
using NoiseVibrationHarshness.Tach;
using System.Xml;
using System.ComponentModel;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Help;
using Velbebex.Common;
using Velbebex.Automotive;
using NoiseVibrationHarshness.Properties;

// Advanced Powertrain Editor view
internal class AdvancedPowertrainEditor : UserControl, IPowertrainEditorHost, IPowertrainEditor, Velbebex.Automotive.OBD.IVciStateMachineStateListener, ITachInputChangedListener
{
    /// <summary>
    /// Kept next to bindingSource.DataSource so the previous model's PropertyChanged handler can be
    /// removed when the model is replaced and when the control is disposed.
    /// </summary>
    private VehicleSelectionViewModel _viewModel;
    private TireStageView _tireStage;
    private VehicleInformationStageView _vehicleInformationStage;
    private GearingStageView _gearingStage;
    /// <summary>
    /// Stored by GetWizardStages so DisposeWizardStages can unregister the gearing stage from the
    /// same controller it was registered with.
    /// </summary>
    private ITachController _tachController;
    /// <summary>
    /// Current handler, with this control registered as its status listener; while it is null the
    /// PID configuration button stays disabled.
    /// </summary>
    private VciCommunicationHandler _vciCommunication;
    /// <summary>
    /// Non-null only while OnNumPidsButtonclick has its dialog open, which lets
    /// SetVciCommunicationsHandler cancel and dispose that dialog if the handler goes away.
    /// </summary>
    private ObdiiControllerPopUp m_CustomPidPopUp;
    /// <summary>
    /// Only stored here, written to and read from XML; nothing else in this class reads it.
    /// </summary>
    private int m_SelectedGear;

    #region Constructor
    /// <summary>
    /// GetRequiredService throws if no VehicleSelectionViewModel is registered, so the control is
    /// never built without a model from this path.
    /// </summary>
    public AdvancedPowertrainEditor(IServiceProvider serviceProvider) : this(serviceProvider.GetRequiredService<VehicleSelectionViewModel>()) { }

    public AdvancedPowertrainEditor(VehicleSelectionViewModel viewModel)
    {
        // Must run before the ViewModel setter, which uses bindingSource, the chained sources and
        // the tyre text boxes created here.
        InitializeComponent();

        ViewModel = viewModel;
        // Detaching on Disposed stops a longer-lived view model from calling
        // ViewModelPropertyChanged on a disposed control.
        Disposed += OnDisposed;
    }
    #endregion  // Constructor

    #region IPowertrainEditor interface.
    /// <summary>
    /// Gets the view model
    /// </summary>
    /// <remarks>
    /// View to bind to
    /// </remarks>
    public VehicleSelectionViewModel ViewModel
    {
        // Reads the binding source rather than _viewModel; until the setter runs, DataSource still
        // holds the designer's type object, not an instance, so handlers that use ViewModel depend
        // on a model having been set.
        private get => (VehicleSelectionViewModel)bindingSource.DataSource;
        set
        {
            // The old model is unhooked before the swap so a replaced model cannot keep driving
            // this view.
            if (_viewModel!=null)
            {
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
            }
            // A null value clears the binding but leaves the group boxes, tyre lookups and gear
            // inputs in whatever state they were.
            _viewModel = value;
            bindingSource.DataSource = value;

            // Update the error provider object for the controls
            if (value!=null)
            {
                // Mono drops the DataMember that the designer gives each chained source while the root
                // initialises; naming them again once the view model is in place keeps the lists bound.
                bindingSourceMakes.DataMember = "Makes";
                bindingSourceModels.DataMember = "Models";
                bindingSourceVehicleCodes.DataMember = "ModelCodes";
                bindingSourceEngineCodes.DataMember = "EngineCodes";
                transmissionCodesBindingSource.DataMember = "TransmissionCodes";
                // Both tyre boxes share the new model's correction factor table, so a model swap
                // also swaps the lookup they validate against.
                _frontTyreSelectionTextBox.TyreCorrectionFactorsLookup = ViewModel.TireCorrectionFactors;
                _rearTyreSelectionTextBox.TyreCorrectionFactorsLookup = ViewModel.TireCorrectionFactors;

                // Swapping the model raises no GearCount change, so the gear ratio inputs are
                // re-evaluated here for the new model.
                UpdateGearCountAvailability();
                // Enable all textbox controls
                groupBoxCarMakeModel.Enabled = groupBoxCarTransmission.Enabled = groupBoxCarPullyDiameters.Enabled = true;

                // Register for interested events
                value.PropertyChanged += ViewModelPropertyChanged;
            }
        }
    }

    /// <summary>
    /// A null selection also counts as editable, because null is not equal to "None".
    /// </summary>
    public bool IsEditable => (string)comboBoxCarMake.SelectedItem != "None";

    public int SelectedGear { get => m_SelectedGear; set { m_SelectedGear = value; } }


    public void OnTachInputChanged(TachInputTypes newConfiguration)
    {
        // Forwards the tach configuration straight into the view model; ViewModel must already be
        // set.
        ViewModel.TachInput = newConfiguration;
    }

    public void SelectPowertrain(IPowertrain powertrain)
    {
        // Combos are matched in cascading order (make, model, model code, engine, gearbox) so each
        // lookup searches the list left by the previous selection. FindString returns the first
        // item that starts with the text, ignoring case, so "Golf" would pick "Golf GTI" if that
        // is listed first.
        int iMakeIndex = comboBoxCarMake.FindString(powertrain.Model.Make);
        if (iMakeIndex == -1)
        {
            // The first missing level throws, leaving the combos already set above it on their new
            // values.
            throw new PowertrainNotFoundException();
        }
        comboBoxCarMake.SelectedIndex = iMakeIndex;
        int iModelIndex = comboBoxCarModel.FindString(powertrain.Model.Name);
        if (iModelIndex == -1)
        {
            throw new PowertrainNotFoundException();
        }
        comboBoxCarModel.SelectedIndex = iModelIndex;
        int iModelCodeIndex = comboBoxModelCode.FindString(powertrain.Model.Code);
        if (iModelCodeIndex == -1)
        {
            throw new PowertrainNotFoundException();
        }
        comboBoxModelCode.SelectedIndex = iModelCodeIndex;
        int iEngineTypeIndex = comboBoxEngineType.FindString(powertrain.Engine.Code);
        if (iEngineTypeIndex == -1)
        {
            throw new PowertrainNotFoundException();
        }
        comboBoxEngineType.SelectedIndex = iEngineTypeIndex;
        int iGearBoxIndex = _comboGearBoxCode.FindString(powertrain.Transmission.Code);
        if (iGearBoxIndex == -1)
        {
            throw new PowertrainNotFoundException();
        }
        _comboGearBoxCode.SelectedIndex = iGearBoxIndex;
    }

    public void SaveXml(XmlWriter xmlWriter)
    {
        // Indices rather than names are stored, so a restore is only meaningful if the lists keep
        // the same order; engine and gearbox selections are not saved.
        xmlWriter.WriteStartElement("UserDatabaseControls");
        XmlHelper.WriteNode(xmlWriter, "CarMake", comboBoxCarMake.SelectedIndex);
        XmlHelper.WriteNode(xmlWriter, "CarModel", comboBoxCarModel.SelectedIndex);
        XmlHelper.WriteNode(xmlWriter, "CarCode", comboBoxModelCode.SelectedIndex);
        XmlHelper.WriteNode(xmlWriter, "SelectedGear", SelectedGear);
        xmlWriter.WriteEndElement();
    }

    public void LoadXml(XmlNode node)
    {
        // Each value falls back to 0 when absent; any failure, including Invoke on a control
        // without a handle, is caught and traced at Info level only.
        Tracer.WriteLine(TraceLevel.Info, "Loading Database User Control", true);
        try
        {
            var databaseHistoryElement = node.SelectSingleNode("UserDatabaseControls");
            var makeIndex = XmlHelper.ReadNode(databaseHistoryElement, "CarMake", 0);
            var modelIndex = XmlHelper.ReadNode(databaseHistoryElement, "CarModel", 0);
            var modelCodeIndex = XmlHelper.ReadNode(databaseHistoryElement, "CarCode", 0);
            int selectedGear = XmlHelper.ReadNode(databaseHistoryElement, "SelectedGear", 0);
            // Invoke runs the combo changes on the UI thread that owns the controls, blocking
            // until they are done.
            this.Invoke(new MethodInvoker(() =>
            {
                // Applied in the same cascading order they were saved, each through
                // SetComboBoxIndex so an out-of-range index becomes 0.
                SetComboBoxIndex(comboBoxCarMake, makeIndex);
                SetComboBoxIndex(comboBoxCarModel, modelIndex);
                SetComboBoxIndex(comboBoxModelCode, modelCodeIndex);
            }));

            // Set outside the Invoke, on the calling thread, because it only touches a field.
            SelectedGear = selectedGear;
        }
        catch (Exception ex)
        {
            Tracer.WriteLine(TraceLevel.Info, $@"Unable to load Database history Settings {ex}", true);
        }
    }

    public IEnumerable<BaseStep> GetWizardStages(Action<NVHTab> moveToTab, ITachController tachController)
    {
        // Each call creates fresh stage views over the view model's sub-editors and overwrites the
        // stored references used later by DisposeWizardStages.
        _tachController = tachController;
        _vehicleInformationStage = new VehicleInformationStageView(ViewModel.VehicleInformation);
        _vehicleInformationStage.MoveToTab += moveToTab;

        _gearingStage = new GearingStageView(ViewModel.EngineEditor);
        // The gearing stage is the only one tied to the tach controller; the other two only get
        // the tab navigation callback.
        _gearingStage.RegisterTachListener(_tachController);

        _tireStage = new TireStageView(ViewModel.TireEditors);
        _tireStage.MoveToTab += moveToTab;

        return new BaseStep[] { _vehicleInformationStage, _gearingStage, _tireStage };
    }

    public void DisposeWizardStages()
    {
        // The listener is removed before Dispose so the controller no longer refers to the gearing
        // stage; nulling the fields makes a repeated call do nothing.
        if (_tachController !=null)
        {
             _gearingStage?.UnregisterTachListener(_tachController);
        }
        
        _gearingStage?.Dispose();
        _gearingStage = null;
        _vehicleInformationStage?.Dispose();
        _vehicleInformationStage = null;
        _tireStage?.Dispose();
        _tireStage = null;
    }

    /// <summary>
    /// Moves this control's status listener from the old handler to the new one; removing the
    /// handler also cancels and disposes an open PID dialog.
    /// </summary>
    public void SetVciCommunicationsHandler(VciCommunicationHandler value)
    {
        if (_vciCommunication != null)
        {
            _vciCommunication.RemoveVciStatusListener(this);
        }
        _vciCommunication = value;
        if (_vciCommunication != null)
        {
            _vciCommunication.AddVciStatusListener(this);
        }
        ConfigurePidsButton.Enabled = _vciCommunication != null;
        if (_vciCommunication == null && m_CustomPidPopUp != null)
        {
            m_CustomPidPopUp.Cancel();
            m_CustomPidPopUp.Dispose();
        }
    }

    public void VciStateMachineStateChanged(VciStateMachineState state)
    {
        // Only the ExecutingNominal state changes the button, narrowing it to whether the handler
        // supports custom PIDs; other states leave it as it was.
        if (state == VciStateMachineState.ExecutingNominal)
        {
            ConfigurePidsButton.Enabled = _vciCommunication.SupportsCustomPids;
        }
    }
    #endregion  // IPowertrainEditor interface.

    /// <summary>
    /// Helper to set a combobox selected Item's index depending on range
    /// </summary>
    /// <param name="combobox"></param>
    /// <param name="index"></param>
    /// <remarks>
    /// Default to index(0) if it is out of range
    /// </remarks>
    private static void SetComboBoxIndex(ComboBox combobox, int index)
    {
        // Any index of -1 or at or beyond Items.Count becomes 0; for example index 5 with three
        // items selects item 0.
        combobox.SelectedIndex = index != -1 && combobox.Items.Count > index ? index : 0;
    }

    /// <summary>
    /// Event called when a Car make has been selected
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCarMakeIndexSelectedIndexChanged(object sender, EventArgs e)
    {
        // These handlers hang off SelectionChangeCommitted, which fires only for user choices, so
        // selections made by SelectPowertrain or LoadXml do not pass through them. The cast
        // requires the lists to hold strings.
        ViewModel.SelectedMake = (string)comboBoxCarMake.SelectedItem;
    }

    /// <summary>
    /// Event called when a Car model has been selected
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCarModelIndexSelectedIndexChanged(object sender, EventArgs e)
    {
        ViewModel.SelectedModel = (string)comboBoxCarModel.SelectedItem;
    }

    /// <summary>
    /// Event called when a Car Code has been selected
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCarModelCodeIndexSelectedIndexChanged(object sender, EventArgs e)
    {
        ViewModel.SelectedModelCode = (string)comboBoxModelCode.SelectedItem;
    }

    /// <summary>
    /// Event called when an Engine type has been selected
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnEngineSizeChanged(object sender, EventArgs e)
    {
        // The engine combo is bound through SelectedValue, but the handler still pushes
        // SelectedItem into the view model.
        ViewModel.SelectedEngineCode = (string)comboBoxEngineType.SelectedItem;
    }

    /// <summary>
    /// Event called when a Gearbox type has been selected
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGearboxTypeChanged(object sender, EventArgs e)
    {
        ViewModel.SelectedTransmissionCode = (string)_comboGearBoxCode.SelectedItem;
    }

    /// <summary>
    /// Event called when the drive belt help icon has been clicked
    /// </summary>
    private void OnGenericPullyHelpClick(object sender, EventArgs e)
    {
        InformationDisplayController.ShowGenericPulleyHelp(this);
    }

    /// <summary>
    /// Event called when a view model property has changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only these three property names are handled; any other change notification is ignored.
        switch(e.PropertyName)
        {
            case "RoadSpeedWarningVisible":
                lblRoadSpeedWarning.Visible = ViewModel.RoadSpeedWarningVisible;
            break;
            case "SelectionEnabled":
                // The "SelectionEnabled" case reads IsEnabled and applies it to all five selection
                // combos together.
                comboBoxEngineType.Enabled = _comboGearBoxCode.Enabled = ViewModel.IsEnabled;
                comboBoxModelCode.Enabled = comboBoxCarModel.Enabled = comboBoxCarMake.Enabled = ViewModel.IsEnabled;
            break;
            case "GearCount":
                UpdateGearCountAvailability();
            break;
        }
    }

    /// <summary>
    /// Enable/disable gear controls based on gear count
    /// </summary>
    private void UpdateGearCountAvailability()
    {
        // Gear input N is enabled when GearCount is at least N; with GearCount 5, inputs 1–5 are
        // enabled and 6–8 disabled, and with 0 all eight are disabled. The designer caps the gear
        // count control at 8 to match.
        numericUpDownTransaxelGearRatio1.Enabled = ViewModel.GearCount >= 1;
        numericUpDownTransaxelGearRatio2.Enabled = ViewModel.GearCount >= 2;
        numericUpDownTransaxelGearRatio3.Enabled = ViewModel.GearCount >= 3;
        numericUpDownTransaxelGearRatio4.Enabled = ViewModel.GearCount >= 4;
        numericUpDownTransaxelGearRatio5.Enabled = ViewModel.GearCount >= 5;
        numericUpDownTransaxelGearRatio6.Enabled = ViewModel.GearCount >= 6;
        numericUpDownTransaxelGearRatio7.Enabled = ViewModel.GearCount >= 7;
        numericUpDownTransaxelGearRatio8.Enabled = ViewModel.GearCount >= 8;
    }

    /// <summary>
    /// Event called when the "Manage PIDs" has been clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnNumPidsButtonclick(object sender, EventArgs e)
    {
        // The analyser is looked up before the dialog opens, because the code after the dialog
        // closes needs its data state.
        var vibrationAnalyser = VibrationAnalyser.FindVibrationAnalyzerInstance(this);
        m_CustomPidPopUp = new ObdiiControllerPopUp(_vciCommunication);

        // Only a Yes result is acted on. If the capture list changed and the analyser already has
        // data, the user must confirm: confirming resets the analyser, and declining cancels the
        // dialog's changes.
        if (m_CustomPidPopUp.ShowDialog() == DialogResult.Yes)
        {
            if (m_CustomPidPopUp.CapturingListChanged && vibrationAnalyser.HasData)
            {
                if (VibrationAnalyser.WarnUserThatChangingASettingWillClearData(this))
                {
                    vibrationAnalyser.ResetButton();
                }
                else
                {
                    m_CustomPidPopUp.Cancel();
                }
            }
        }
        // The dialog is disposed and the field cleared whatever the result, which keeps the field
        // non-null only while a dialog is open.
        m_CustomPidPopUp.Dispose();
        m_CustomPidPopUp = null;
    }

    /// <summary>
    /// Event called when the Add New Vehicle has been clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAddNewVehicleButtonClick(object sender, EventArgs e)
    {
        // The dialog receives the current powertrain collection and tyre factors; on OK,
        // AddDistinct returning false means an equal powertrain already exists, and the user is
        // told.
        var addNewVehicleDialog = new AddNewVehicleDialog(ViewModel.Powertrains, ViewModel.TireCorrectionFactors);
        if (addNewVehicleDialog.ShowDialog(this) == DialogResult.OK)
        {
            if (!ViewModel.Powertrains.AddDistinct(addNewVehicleDialog.Powertrain))
            {
                MessageBox.Show(Resources.DatabaseCarExists,
                    Resources.DatabaseAddCarError, MessageBoxButtons.OK);
            }
        }
    }

    #region Form Designer
    /// <summary>
    ///  Required designer variable
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // components owns the error provider, the binding sources and the double-buffered group
        // boxes created with it; child controls are disposed by base.Dispose.
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedPowertrainEditor));
        this.buttonDriveBeltHelp = new System.Windows.Forms.Button();
        this.button1 = new System.Windows.Forms.Button();
        this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.groupBoxCarTransmission = new MelnoZa.Common.Controls.GroupBoxDoubleBuffered(this.components);
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.label6 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.lblRoadSpeedWarning = new System.Windows.Forms.Label();
        this.comboBoxTransmissionType = new System.Windows.Forms.TextBox();
        this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.label35 = new System.Windows.Forms.Label();
        this.numericUpDownGearCount = new System.Windows.Forms.NumericUpDown();
        this.label36 = new System.Windows.Forms.Label();
        this.label44 = new System.Windows.Forms.Label();
        this.label17 = new System.Windows.Forms.Label();
        this.label31 = new System.Windows.Forms.Label();
        this.label40 = new System.Windows.Forms.Label();
        this.label30 = new System.Windows.Forms.Label();
        this.numericUpDownTransaxelGearRatio8 = new System.Windows.Forms.NumericUpDown();
        this.label18 = new System.Windows.Forms.Label();
        this.label29 = new System.Windows.Forms.Label();
        this.label28 = new System.Windows.Forms.Label();
        this.label27 = new System.Windows.Forms.Label();
        this.label33 = new System.Windows.Forms.Label();
        this.numericUpDownTransaxelGearRatio1 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTransaxelGearRatio7 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTransaxelGearRatio2 = new System.Windows.Forms.NumericUpDown();
        this.label32 = new System.Windows.Forms.Label();
        this.numericUpDownTransaxelGearRatio3 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTransaxelGearRatio6 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTransaxelGearRatio4 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTransaxelGearRatio5 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownRearDifRatio = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTransferRatio = new System.Windows.Forms.NumericUpDown();
        this.label2 = new System.Windows.Forms.Label();
        this.numericUpDownFinalDriveAxle5_6 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownFinalDriveAxle1_4 = new System.Windows.Forms.NumericUpDown();
        this.label48 = new System.Windows.Forms.Label();
        this.label43 = new System.Windows.Forms.Label();
        this.label47 = new System.Windows.Forms.Label();
        this._rearTyreSelectionTextBox = new NoiseVibrationHarshness.Views.PowertrainEditor.TyreSelectionTextBox();
        this._frontTyreSelectionTextBox = new NoiseVibrationHarshness.Views.PowertrainEditor.TyreSelectionTextBox();
        this.label3 = new System.Windows.Forms.Label();
        this.groupBoxCarPullyDiameters = new MelnoZa.Common.Controls.GroupBoxDoubleBuffered(this.components);
        this.numericUpDownACCompressorPully = new System.Windows.Forms.NumericUpDown();
        this.label26 = new System.Windows.Forms.Label();
        this.numericUpDownPowerSteeringPump = new System.Windows.Forms.NumericUpDown();
        this.label25 = new System.Windows.Forms.Label();
        this.numericUpDownAlternatorPully = new System.Windows.Forms.NumericUpDown();
        this.label24 = new System.Windows.Forms.Label();
        this.numericUpDownWaterPumpPully = new System.Windows.Forms.NumericUpDown();
        this.label23 = new System.Windows.Forms.Label();
        this.numericUpDownCrankshaftPully = new System.Windows.Forms.NumericUpDown();
        this.label22 = new System.Windows.Forms.Label();
        this.groupBoxCarMakeModel = new MelnoZa.Common.Controls.GroupBoxDoubleBuffered(this.components);
        this._comboGearBoxCode = new System.Windows.Forms.ComboBox();
        this.transmissionCodesBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this._labelGearBoxCode = new System.Windows.Forms.Label();
        this.comboBoxEngineConfiguration = new System.Windows.Forms.TextBox();
        this.label1 = new System.Windows.Forms.Label();
        this.label45 = new System.Windows.Forms.Label();
        this.comboBoxModelCode = new System.Windows.Forms.ComboBox();
        this.bindingSourceVehicleCodes = new System.Windows.Forms.BindingSource(this.components);
        this.comboBoxEngineType = new System.Windows.Forms.ComboBox();
        this.bindingSourceEngineCodes = new System.Windows.Forms.BindingSource(this.components);
        this.label41 = new System.Windows.Forms.Label();
        this.label16 = new System.Windows.Forms.Label();
        this.numericUpDownNumberOfCyclinders = new System.Windows.Forms.NumericUpDown();
        this.comboBoxPowerTrainType = new System.Windows.Forms.TextBox();
        this.label19 = new System.Windows.Forms.Label();
        this.label21 = new System.Windows.Forms.Label();
        this.numericUpDownYear = new System.Windows.Forms.NumericUpDown();
        this.label15 = new System.Windows.Forms.Label();
        this.comboBoxCarMake = new System.Windows.Forms.ComboBox();
        this.bindingSourceMakes = new System.Windows.Forms.BindingSource(this.components);
        this.label20 = new System.Windows.Forms.Label();
        this.comboBoxCarModel = new System.Windows.Forms.ComboBox();
        this.bindingSourceModels = new System.Windows.Forms.BindingSource(this.components);
        this.ConfigurePidsButton = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
        this.groupBoxCarTransmission.SuspendLayout();
        this.tableLayoutPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearCount)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio8)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio7)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio6)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio5)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRearDifRatio)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransferRatio)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle5_6)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle1_4)).BeginInit();
        this.groupBoxCarPullyDiameters.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownACCompressorPully)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPowerSteeringPump)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAlternatorPully)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWaterPumpPully)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCrankshaftPully)).BeginInit();
        this.groupBoxCarMakeModel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.transmissionCodesBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceVehicleCodes)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceEngineCodes)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberOfCyclinders)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYear)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceMakes)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceModels)).BeginInit();
        this.SuspendLayout();
        // 
        // buttonDriveBeltHelp
        // 
        resources.ApplyResources(this.buttonDriveBeltHelp, "buttonDriveBeltHelp");
        this.buttonDriveBeltHelp.Name = "buttonDriveBeltHelp";
        this.buttonDriveBeltHelp.UseVisualStyleBackColor = true;
        this.buttonDriveBeltHelp.Click += new System.EventHandler(this.OnGenericPullyHelpClick);
        // 
        // button1
        // 
        resources.ApplyResources(this.button1, "button1");
        this.button1.Name = "button1";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.OnAddNewVehicleButtonClick);
        // 
        // errorProvider
        // 
        this.errorProvider.ContainerControl = this;
        // 
        // groupBoxCarTransmission
        // 
        resources.ApplyResources(this.groupBoxCarTransmission, "groupBoxCarTransmission");
        this.groupBoxCarTransmission.Controls.Add(this.tableLayoutPanel1);
        this.groupBoxCarTransmission.Name = "groupBoxCarTransmission";
        this.groupBoxCarTransmission.TabStop = false;
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
        this.tableLayoutPanel1.Controls.Add(this.label6, 0, 21);
        this.tableLayoutPanel1.Controls.Add(this.label5, 0, 15);
        this.tableLayoutPanel1.Controls.Add(this.lblRoadSpeedWarning, 1, 1);
        this.tableLayoutPanel1.Controls.Add(this.comboBoxTransmissionType, 1, 0);
        this.tableLayoutPanel1.Controls.Add(this.label35, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownGearCount, 1, 3);
        this.tableLayoutPanel1.Controls.Add(this.label36, 0, 3);
        this.tableLayoutPanel1.Controls.Add(this.label44, 0, 4);
        this.tableLayoutPanel1.Controls.Add(this.label17, 1, 4);
        this.tableLayoutPanel1.Controls.Add(this.label31, 0, 10);
        this.tableLayoutPanel1.Controls.Add(this.label40, 0, 13);
        this.tableLayoutPanel1.Controls.Add(this.label30, 0, 9);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio8, 1, 13);
        this.tableLayoutPanel1.Controls.Add(this.label18, 0, 14);
        this.tableLayoutPanel1.Controls.Add(this.label29, 0, 8);
        this.tableLayoutPanel1.Controls.Add(this.label28, 0, 7);
        this.tableLayoutPanel1.Controls.Add(this.label27, 0, 6);
        this.tableLayoutPanel1.Controls.Add(this.label33, 0, 12);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio1, 1, 6);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio7, 1, 12);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio2, 1, 7);
        this.tableLayoutPanel1.Controls.Add(this.label32, 0, 11);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio3, 1, 8);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio6, 1, 11);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio4, 1, 9);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransaxelGearRatio5, 1, 10);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownRearDifRatio, 1, 19);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownTransferRatio, 1, 17);
        this.tableLayoutPanel1.Controls.Add(this.label2, 0, 20);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownFinalDriveAxle5_6, 1, 16);
        this.tableLayoutPanel1.Controls.Add(this.numericUpDownFinalDriveAxle1_4, 1, 15);
        this.tableLayoutPanel1.Controls.Add(this.label48, 0, 19);
        this.tableLayoutPanel1.Controls.Add(this.label43, 0, 17);
        this.tableLayoutPanel1.Controls.Add(this.label47, 0, 16);
        this.tableLayoutPanel1.Controls.Add(this._rearTyreSelectionTextBox, 1, 22);
        this.tableLayoutPanel1.Controls.Add(this._frontTyreSelectionTextBox, 1, 21);
        this.tableLayoutPanel1.Controls.Add(this.label3, 0, 22);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // label6
        // 
        resources.ApplyResources(this.label6, "label6");
        this.label6.Name = "label6";
        // 
        // label5
        // 
        resources.ApplyResources(this.label5, "label5");
        this.label5.Name = "label5";
        // 
        // lblRoadSpeedWarning
        // 
        resources.ApplyResources(this.lblRoadSpeedWarning, "lblRoadSpeedWarning");
        this.tableLayoutPanel1.SetColumnSpan(this.lblRoadSpeedWarning, 2);
        this.lblRoadSpeedWarning.Name = "lblRoadSpeedWarning";
        // 
        // comboBoxTransmissionType
        // 
        this.comboBoxTransmissionType.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "TransmissionGearType", true));
        resources.ApplyResources(this.comboBoxTransmissionType, "comboBoxTransmissionType");
        this.comboBoxTransmissionType.Name = "comboBoxTransmissionType";
        this.comboBoxTransmissionType.ReadOnly = true;
        // 
        // bindingSource
        // 
        this.bindingSource.DataSource = typeof(VehicleSelectionViewModel);
        // 
        // label35
        // 
        resources.ApplyResources(this.label35, "label35");
        this.label35.Name = "label35";
        // 
        // numericUpDownGearCount
        // 
        this.numericUpDownGearCount.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearCount", true));
        resources.ApplyResources(this.numericUpDownGearCount, "numericUpDownGearCount");
        this.numericUpDownGearCount.Maximum = new decimal(new int[] {
        8,
        0,
        0,
        0});
        this.numericUpDownGearCount.Name = "numericUpDownGearCount";
        this.numericUpDownGearCount.Value = new decimal(new int[] {
        5,
        0,
        0,
        0});
        // 
        // label36
        // 
        resources.ApplyResources(this.label36, "label36");
        this.label36.Name = "label36";
        // 
        // label44
        // 
        resources.ApplyResources(this.label44, "label44");
        this.label44.Name = "label44";
        // 
        // label17
        // 
        resources.ApplyResources(this.label17, "label17");
        this.label17.Name = "label17";
        // 
        // label31
        // 
        resources.ApplyResources(this.label31, "label31");
        this.label31.Name = "label31";
        // 
        // label40
        // 
        resources.ApplyResources(this.label40, "label40");
        this.label40.Name = "label40";
        // 
        // label30
        // 
        resources.ApplyResources(this.label30, "label30");
        this.label30.Name = "label30";
        // 
        // numericUpDownTransaxelGearRatio8
        // 
        this.numericUpDownTransaxelGearRatio8.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio8", true));
        this.numericUpDownTransaxelGearRatio8.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio8.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio8, "numericUpDownTransaxelGearRatio8");
        this.numericUpDownTransaxelGearRatio8.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio8.Name = "numericUpDownTransaxelGearRatio8";
        // 
        // label18
        // 
        resources.ApplyResources(this.label18, "label18");
        this.label18.Name = "label18";
        // 
        // label29
        // 
        resources.ApplyResources(this.label29, "label29");
        this.label29.Name = "label29";
        // 
        // label28
        // 
        resources.ApplyResources(this.label28, "label28");
        this.label28.Name = "label28";
        // 
        // label27
        // 
        resources.ApplyResources(this.label27, "label27");
        this.label27.Name = "label27";
        // 
        // label33
        // 
        resources.ApplyResources(this.label33, "label33");
        this.label33.Name = "label33";
        // 
        // numericUpDownTransaxelGearRatio1
        // 
        this.numericUpDownTransaxelGearRatio1.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio1", true));
        this.numericUpDownTransaxelGearRatio1.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio1.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio1, "numericUpDownTransaxelGearRatio1");
        this.numericUpDownTransaxelGearRatio1.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio1.Name = "numericUpDownTransaxelGearRatio1";
        // 
        // numericUpDownTransaxelGearRatio7
        // 
        this.numericUpDownTransaxelGearRatio7.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio7", true));
        this.numericUpDownTransaxelGearRatio7.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio7.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio7, "numericUpDownTransaxelGearRatio7");
        this.numericUpDownTransaxelGearRatio7.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio7.Name = "numericUpDownTransaxelGearRatio7";
        // 
        // numericUpDownTransaxelGearRatio2
        // 
        this.numericUpDownTransaxelGearRatio2.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio2", true));
        this.numericUpDownTransaxelGearRatio2.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio2.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio2, "numericUpDownTransaxelGearRatio2");
        this.numericUpDownTransaxelGearRatio2.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio2.Name = "numericUpDownTransaxelGearRatio2";
        // 
        // label32
        // 
        resources.ApplyResources(this.label32, "label32");
        this.label32.Name = "label32";
        // 
        // numericUpDownTransaxelGearRatio3
        // 
        this.numericUpDownTransaxelGearRatio3.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio3", true));
        this.numericUpDownTransaxelGearRatio3.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio3.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio3, "numericUpDownTransaxelGearRatio3");
        this.numericUpDownTransaxelGearRatio3.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio3.Name = "numericUpDownTransaxelGearRatio3";
        // 
        // numericUpDownTransaxelGearRatio6
        // 
        this.numericUpDownTransaxelGearRatio6.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio6", true));
        this.numericUpDownTransaxelGearRatio6.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio6.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio6, "numericUpDownTransaxelGearRatio6");
        this.numericUpDownTransaxelGearRatio6.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio6.Name = "numericUpDownTransaxelGearRatio6";
        // 
        // numericUpDownTransaxelGearRatio4
        // 
        this.numericUpDownTransaxelGearRatio4.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio4", true));
        this.numericUpDownTransaxelGearRatio4.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio4.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio4, "numericUpDownTransaxelGearRatio4");
        this.numericUpDownTransaxelGearRatio4.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio4.Name = "numericUpDownTransaxelGearRatio4";
        // 
        // numericUpDownTransaxelGearRatio5
        // 
        this.numericUpDownTransaxelGearRatio5.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "GearRatio5", true));
        this.numericUpDownTransaxelGearRatio5.DecimalPlaces = 3;
        this.numericUpDownTransaxelGearRatio5.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownTransaxelGearRatio5, "numericUpDownTransaxelGearRatio5");
        this.numericUpDownTransaxelGearRatio5.Maximum = new decimal(new int[] {
        20,
        0,
        0,
        0});
        this.numericUpDownTransaxelGearRatio5.Name = "numericUpDownTransaxelGearRatio5";
        // 
        // numericUpDownRearDifRatio
        // 
        this.numericUpDownRearDifRatio.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "DifferentialRatio", true));
        this.numericUpDownRearDifRatio.DecimalPlaces = 3;
        resources.ApplyResources(this.numericUpDownRearDifRatio, "numericUpDownRearDifRatio");
        this.numericUpDownRearDifRatio.Name = "numericUpDownRearDifRatio";
        // 
        // numericUpDownTransferRatio
        // 
        this.numericUpDownTransferRatio.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "TransferRatio", true));
        this.numericUpDownTransferRatio.DecimalPlaces = 3;
        resources.ApplyResources(this.numericUpDownTransferRatio, "numericUpDownTransferRatio");
        this.numericUpDownTransferRatio.Name = "numericUpDownTransferRatio";
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // numericUpDownFinalDriveAxle5_6
        // 
        this.numericUpDownFinalDriveAxle5_6.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "FinalDriveRatio5To6", true));
        this.numericUpDownFinalDriveAxle5_6.DecimalPlaces = 3;
        resources.ApplyResources(this.numericUpDownFinalDriveAxle5_6, "numericUpDownFinalDriveAxle5_6");
        this.numericUpDownFinalDriveAxle5_6.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        this.numericUpDownFinalDriveAxle5_6.Name = "numericUpDownFinalDriveAxle5_6";
        // 
        // numericUpDownFinalDriveAxle1_4
        // 
        this.numericUpDownFinalDriveAxle1_4.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "FinalDriveRatio1To4", true));
        this.numericUpDownFinalDriveAxle1_4.DecimalPlaces = 3;
        resources.ApplyResources(this.numericUpDownFinalDriveAxle1_4, "numericUpDownFinalDriveAxle1_4");
        this.numericUpDownFinalDriveAxle1_4.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        this.numericUpDownFinalDriveAxle1_4.Name = "numericUpDownFinalDriveAxle1_4";
        // 
        // label48
        // 
        resources.ApplyResources(this.label48, "label48");
        this.label48.Name = "label48";
        // 
        // label43
        // 
        resources.ApplyResources(this.label43, "label43");
        this.label43.Name = "label43";
        // 
        // label47
        // 
        resources.ApplyResources(this.label47, "label47");
        this.label47.Name = "label47";
        // 
        // _rearTyreSelectionTextBox
        // 
        this._rearTyreSelectionTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Tyre", this.bindingSource, "RearTire", true));
        this._rearTyreSelectionTextBox.ErrorProvider = this.errorProvider;
        resources.ApplyResources(this._rearTyreSelectionTextBox, "_rearTyreSelectionTextBox");
        this._rearTyreSelectionTextBox.Name = "_rearTyreSelectionTextBox";
        this._rearTyreSelectionTextBox.Tyre = null;
        // 
        // _frontTyreSelectionTextBox
        // 
        this._frontTyreSelectionTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Tyre", this.bindingSource, "FrontTire", true));
        this._frontTyreSelectionTextBox.ErrorProvider = this.errorProvider;
        resources.ApplyResources(this._frontTyreSelectionTextBox, "_frontTyreSelectionTextBox");
        this._frontTyreSelectionTextBox.Name = "_frontTyreSelectionTextBox";
        this._frontTyreSelectionTextBox.Tyre = null;
        // 
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        // 
        // groupBoxCarPullyDiameters
        // 
        this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownACCompressorPully);
        this.groupBoxCarPullyDiameters.Controls.Add(this.label26);
        this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownPowerSteeringPump);
        this.groupBoxCarPullyDiameters.Controls.Add(this.label25);
        this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownAlternatorPully);
        this.groupBoxCarPullyDiameters.Controls.Add(this.label24);
        this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownWaterPumpPully);
        this.groupBoxCarPullyDiameters.Controls.Add(this.label23);
        this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownCrankshaftPully);
        this.groupBoxCarPullyDiameters.Controls.Add(this.label22);
        resources.ApplyResources(this.groupBoxCarPullyDiameters, "groupBoxCarPullyDiameters");
        this.groupBoxCarPullyDiameters.Name = "groupBoxCarPullyDiameters";
        this.groupBoxCarPullyDiameters.TabStop = false;
        // 
        // numericUpDownACCompressorPully
        // 
        this.numericUpDownACCompressorPully.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "AirCompressorPulley", true));
        this.numericUpDownACCompressorPully.DecimalPlaces = 2;
        this.numericUpDownACCompressorPully.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownACCompressorPully, "numericUpDownACCompressorPully");
        this.numericUpDownACCompressorPully.Maximum = new decimal(new int[] {
        2000000,
        0,
        0,
        0});
        this.numericUpDownACCompressorPully.Name = "numericUpDownACCompressorPully";
        // 
        // label26
        // 
        resources.ApplyResources(this.label26, "label26");
        this.label26.Name = "label26";
        // 
        // numericUpDownPowerSteeringPump
        // 
        this.numericUpDownPowerSteeringPump.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "PowerSteeringPumpPulley", true));
        this.numericUpDownPowerSteeringPump.DecimalPlaces = 2;
        this.numericUpDownPowerSteeringPump.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownPowerSteeringPump, "numericUpDownPowerSteeringPump");
        this.numericUpDownPowerSteeringPump.Maximum = new decimal(new int[] {
        2000000,
        0,
        0,
        0});
        this.numericUpDownPowerSteeringPump.Name = "numericUpDownPowerSteeringPump";
        // 
        // label25
        // 
        resources.ApplyResources(this.label25, "label25");
        this.label25.Name = "label25";
        // 
        // numericUpDownAlternatorPully
        // 
        this.numericUpDownAlternatorPully.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "AlternatorPulley", true));
        this.numericUpDownAlternatorPully.DecimalPlaces = 2;
        this.numericUpDownAlternatorPully.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownAlternatorPully, "numericUpDownAlternatorPully");
        this.numericUpDownAlternatorPully.Maximum = new decimal(new int[] {
        2000000,
        0,
        0,
        0});
        this.numericUpDownAlternatorPully.Name = "numericUpDownAlternatorPully";
        // 
        // label24
        // 
        resources.ApplyResources(this.label24, "label24");
        this.label24.Name = "label24";
        // 
        // numericUpDownWaterPumpPully
        // 
        this.numericUpDownWaterPumpPully.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "WaterPumpPulley", true));
        this.numericUpDownWaterPumpPully.DecimalPlaces = 2;
        this.numericUpDownWaterPumpPully.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownWaterPumpPully, "numericUpDownWaterPumpPully");
        this.numericUpDownWaterPumpPully.Maximum = new decimal(new int[] {
        2000000,
        0,
        0,
        0});
        this.numericUpDownWaterPumpPully.Name = "numericUpDownWaterPumpPully";
        // 
        // label23
        // 
        resources.ApplyResources(this.label23, "label23");
        this.label23.Name = "label23";
        // 
        // numericUpDownCrankshaftPully
        // 
        this.numericUpDownCrankshaftPully.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "CrankshaftPulley", true));
        this.numericUpDownCrankshaftPully.DecimalPlaces = 2;
        this.numericUpDownCrankshaftPully.Increment = new decimal(new int[] {
        1,
        0,
        0,
        65536});
        resources.ApplyResources(this.numericUpDownCrankshaftPully, "numericUpDownCrankshaftPully");
        this.numericUpDownCrankshaftPully.Maximum = new decimal(new int[] {
        2000000,
        0,
        0,
        0});
        this.numericUpDownCrankshaftPully.Name = "numericUpDownCrankshaftPully";
        // 
        // label22
        // 
        resources.ApplyResources(this.label22, "label22");
        this.label22.Name = "label22";
        // 
        // groupBoxCarMakeModel
        // 
        this.groupBoxCarMakeModel.Controls.Add(this._comboGearBoxCode);
        this.groupBoxCarMakeModel.Controls.Add(this._labelGearBoxCode);
        this.groupBoxCarMakeModel.Controls.Add(this.comboBoxEngineConfiguration);
        this.groupBoxCarMakeModel.Controls.Add(this.label1);
        this.groupBoxCarMakeModel.Controls.Add(this.label45);
        this.groupBoxCarMakeModel.Controls.Add(this.comboBoxModelCode);
        this.groupBoxCarMakeModel.Controls.Add(this.comboBoxEngineType);
        this.groupBoxCarMakeModel.Controls.Add(this.label41);
        this.groupBoxCarMakeModel.Controls.Add(this.label16);
        this.groupBoxCarMakeModel.Controls.Add(this.numericUpDownNumberOfCyclinders);
        this.groupBoxCarMakeModel.Controls.Add(this.comboBoxPowerTrainType);
        this.groupBoxCarMakeModel.Controls.Add(this.label19);
        this.groupBoxCarMakeModel.Controls.Add(this.label21);
        this.groupBoxCarMakeModel.Controls.Add(this.numericUpDownYear);
        this.groupBoxCarMakeModel.Controls.Add(this.label15);
        this.groupBoxCarMakeModel.Controls.Add(this.comboBoxCarMake);
        this.groupBoxCarMakeModel.Controls.Add(this.label20);
        this.groupBoxCarMakeModel.Controls.Add(this.comboBoxCarModel);
        resources.ApplyResources(this.groupBoxCarMakeModel, "groupBoxCarMakeModel");
        this.groupBoxCarMakeModel.Name = "groupBoxCarMakeModel";
        this.groupBoxCarMakeModel.TabStop = false;
        // 
        // _comboGearBoxCode
        // 
        this._comboGearBoxCode.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", this.bindingSource, "SelectedTransmissionCode", true));
        this._comboGearBoxCode.DataSource = this.transmissionCodesBindingSource;
        this._comboGearBoxCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._comboGearBoxCode.FormattingEnabled = true;
        resources.ApplyResources(this._comboGearBoxCode, "_comboGearBoxCode");
        this._comboGearBoxCode.Name = "_comboGearBoxCode";
        this._comboGearBoxCode.SelectionChangeCommitted += new System.EventHandler(this.OnGearboxTypeChanged);
        // 
        // transmissionCodesBindingSource
        // 
        this.transmissionCodesBindingSource.DataMember = "TransmissionCodes";
        this.transmissionCodesBindingSource.DataSource = this.bindingSource;
        // 
        // _labelGearBoxCode
        // 
        resources.ApplyResources(this._labelGearBoxCode, "_labelGearBoxCode");
        this._labelGearBoxCode.Name = "_labelGearBoxCode";
        // 
        // comboBoxEngineConfiguration
        // 
        this.comboBoxEngineConfiguration.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "EngineConfiguration", true));
        resources.ApplyResources(this.comboBoxEngineConfiguration, "comboBoxEngineConfiguration");
        this.comboBoxEngineConfiguration.Name = "comboBoxEngineConfiguration";
        this.comboBoxEngineConfiguration.ReadOnly = true;
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // label45
        // 
        resources.ApplyResources(this.label45, "label45");
        this.label45.Name = "label45";
        // 
        // comboBoxModelCode
        // 
        this.comboBoxModelCode.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", this.bindingSource, "SelectedModelCode", true));
        this.comboBoxModelCode.DataSource = this.bindingSourceVehicleCodes;
        this.comboBoxModelCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxModelCode.FormattingEnabled = true;
        resources.ApplyResources(this.comboBoxModelCode, "comboBoxModelCode");
        this.comboBoxModelCode.Name = "comboBoxModelCode";
        this.comboBoxModelCode.SelectionChangeCommitted += new System.EventHandler(this.OnCarModelCodeIndexSelectedIndexChanged);
        // 
        // bindingSourceVehicleCodes
        // 
        this.bindingSourceVehicleCodes.DataMember = "ModelCodes";
        this.bindingSourceVehicleCodes.DataSource = this.bindingSource;
        // 
        // comboBoxEngineType
        // 
        this.comboBoxEngineType.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.bindingSource, "SelectedEngineCode", true));
        this.comboBoxEngineType.DataSource = this.bindingSourceEngineCodes;
        this.comboBoxEngineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxEngineType.FormattingEnabled = true;
        resources.ApplyResources(this.comboBoxEngineType, "comboBoxEngineType");
        this.comboBoxEngineType.Name = "comboBoxEngineType";
        this.comboBoxEngineType.SelectionChangeCommitted += new System.EventHandler(this.OnEngineSizeChanged);
        // 
        // bindingSourceEngineCodes
        // 
        this.bindingSourceEngineCodes.DataMember = "EngineCodes";
        this.bindingSourceEngineCodes.DataSource = this.bindingSource;
        // 
        // label41
        // 
        resources.ApplyResources(this.label41, "label41");
        this.label41.Name = "label41";
        // 
        // label16
        // 
        resources.ApplyResources(this.label16, "label16");
        this.label16.Name = "label16";
        // 
        // numericUpDownNumberOfCyclinders
        // 
        this.numericUpDownNumberOfCyclinders.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "CylinderCount", true));
        resources.ApplyResources(this.numericUpDownNumberOfCyclinders, "numericUpDownNumberOfCyclinders");
        this.numericUpDownNumberOfCyclinders.Maximum = new decimal(new int[] {
        16,
        0,
        0,
        0});
        this.numericUpDownNumberOfCyclinders.Name = "numericUpDownNumberOfCyclinders";
        this.numericUpDownNumberOfCyclinders.Value = new decimal(new int[] {
        4,
        0,
        0,
        0});
        // 
        // comboBoxPowerTrainType
        // 
        this.comboBoxPowerTrainType.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "TransmissionDriveType", true));
        resources.ApplyResources(this.comboBoxPowerTrainType, "comboBoxPowerTrainType");
        this.comboBoxPowerTrainType.Name = "comboBoxPowerTrainType";
        this.comboBoxPowerTrainType.ReadOnly = true;
        // 
        // label19
        // 
        resources.ApplyResources(this.label19, "label19");
        this.label19.Name = "label19";
        // 
        // label21
        // 
        resources.ApplyResources(this.label21, "label21");
        this.label21.Name = "label21";
        // 
        // numericUpDownYear
        // 
        this.numericUpDownYear.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "Year", true));
        resources.ApplyResources(this.numericUpDownYear, "numericUpDownYear");
        this.numericUpDownYear.Maximum = new decimal(new int[] {
        3000,
        0,
        0,
        0});
        this.numericUpDownYear.Minimum = new decimal(new int[] {
        1900,
        0,
        0,
        0});
        this.numericUpDownYear.Name = "numericUpDownYear";
        this.numericUpDownYear.Value = new decimal(new int[] {
        2009,
        0,
        0,
        0});
        // 
        // label15
        // 
        resources.ApplyResources(this.label15, "label15");
        this.label15.Name = "label15";
        // 
        // comboBoxCarMake
        // 
        this.comboBoxCarMake.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", this.bindingSource, "SelectedMake", true));
        this.comboBoxCarMake.DataSource = this.bindingSourceMakes;
        this.comboBoxCarMake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxCarMake.FormattingEnabled = true;
        resources.ApplyResources(this.comboBoxCarMake, "comboBoxCarMake");
        this.comboBoxCarMake.Name = "comboBoxCarMake";
        this.comboBoxCarMake.SelectionChangeCommitted += new System.EventHandler(this.OnCarMakeIndexSelectedIndexChanged);
        // 
        // bindingSourceMakes
        // 
        this.bindingSourceMakes.DataMember = "Makes";
        this.bindingSourceMakes.DataSource = this.bindingSource;
        // 
        // label20
        // 
        resources.ApplyResources(this.label20, "label20");
        this.label20.Name = "label20";
        // 
        // comboBoxCarModel
        // 
        this.comboBoxCarModel.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", this.bindingSource, "SelectedModel", true));
        this.comboBoxCarModel.DataSource = this.bindingSourceModels;
        this.comboBoxCarModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxCarModel.FormattingEnabled = true;
        resources.ApplyResources(this.comboBoxCarModel, "comboBoxCarModel");
        this.comboBoxCarModel.Name = "comboBoxCarModel";
        this.comboBoxCarModel.SelectionChangeCommitted += new System.EventHandler(this.OnCarModelIndexSelectedIndexChanged);
        // 
        // bindingSourceModels
        // 
        this.bindingSourceModels.DataMember = "Models";
        this.bindingSourceModels.DataSource = this.bindingSource;
        // 
        // ConfigurePidsButton
        // 
        resources.ApplyResources(this.ConfigurePidsButton, "ConfigurePidsButton");
        this.ConfigurePidsButton.Name = "ConfigurePidsButton";
        this.ConfigurePidsButton.UseVisualStyleBackColor = true;
        this.ConfigurePidsButton.Click += new System.EventHandler(this.OnNumPidsButtonclick);
        // 
        // AdvancedPowertrainEditor
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.ConfigurePidsButton);
        this.Controls.Add(this.buttonDriveBeltHelp);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.groupBoxCarTransmission);
        this.Controls.Add(this.groupBoxCarPullyDiameters);
        this.Controls.Add(this.groupBoxCarMakeModel);
        this.Name = "AdvancedPowertrainEditorView";
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
        this.groupBoxCarTransmission.ResumeLayout(false);
        this.groupBoxCarTransmission.PerformLayout();
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearCount)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio8)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio7)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio6)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransaxelGearRatio5)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRearDifRatio)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransferRatio)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle5_6)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle1_4)).EndInit();
        this.groupBoxCarPullyDiameters.ResumeLayout(false);
        this.groupBoxCarPullyDiameters.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownACCompressorPully)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPowerSteeringPump)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAlternatorPully)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWaterPumpPully)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCrankshaftPully)).EndInit();
        this.groupBoxCarMakeModel.ResumeLayout(false);
        this.groupBoxCarMakeModel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.transmissionCodesBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceVehicleCodes)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceEngineCodes)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberOfCyclinders)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYear)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceMakes)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSourceModels)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion  // Component Designer generated code

    private MelnoZa.Common.Controls.GroupBoxDoubleBuffered groupBoxCarTransmission;
    private System.Windows.Forms.Label label48;
    private System.Windows.Forms.NumericUpDown numericUpDownRearDifRatio;
    private System.Windows.Forms.Label label47;
    private System.Windows.Forms.NumericUpDown numericUpDownFinalDriveAxle5_6;
    private System.Windows.Forms.Label label40;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio8;
    private System.Windows.Forms.Label label43;
    private System.Windows.Forms.NumericUpDown numericUpDownTransferRatio;
    private System.Windows.Forms.Label label44;
    /// <summary>
    /// Bound to GearCount with a designer maximum of 8 and a default of 5; changes reach the view
    /// model, whose GearCount notification updates the ratio inputs.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDownGearCount;
    private System.Windows.Forms.Label label36;
    private System.Windows.Forms.Label label35;
    private System.Windows.Forms.TextBox comboBoxTransmissionType;
    private System.Windows.Forms.Label label33;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio7;
    private System.Windows.Forms.Label label32;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio6;
    private System.Windows.Forms.Label label31;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio5;
    private System.Windows.Forms.Label label30;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio4;
    private System.Windows.Forms.Label label29;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio3;
    private System.Windows.Forms.Label label28;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio2;
    private System.Windows.Forms.Label label27;
    private System.Windows.Forms.NumericUpDown numericUpDownFinalDriveAxle1_4;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.NumericUpDown numericUpDownTransaxelGearRatio1;
    private System.Windows.Forms.Label label17;
    private MelnoZa.Common.Controls.GroupBoxDoubleBuffered groupBoxCarPullyDiameters;
    private System.Windows.Forms.Button buttonDriveBeltHelp;
    private System.Windows.Forms.NumericUpDown numericUpDownACCompressorPully;
    private System.Windows.Forms.Label label26;
    private System.Windows.Forms.NumericUpDown numericUpDownPowerSteeringPump;
    private System.Windows.Forms.Label label25;
    private System.Windows.Forms.NumericUpDown numericUpDownAlternatorPully;
    private System.Windows.Forms.Label label24;
    private System.Windows.Forms.NumericUpDown numericUpDownWaterPumpPully;
    private System.Windows.Forms.Label label23;
    private System.Windows.Forms.NumericUpDown numericUpDownCrankshaftPully;
    private System.Windows.Forms.Label label22;
    private MelnoZa.Common.Controls.GroupBoxDoubleBuffered groupBoxCarMakeModel;
    private System.Windows.Forms.Label label45;
    private System.Windows.Forms.ComboBox comboBoxModelCode;
    private System.Windows.Forms.ComboBox comboBoxEngineType;
    private System.Windows.Forms.Label label41;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.NumericUpDown numericUpDownNumberOfCyclinders;
    private System.Windows.Forms.TextBox comboBoxPowerTrainType;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.Label label21;
    private System.Windows.Forms.NumericUpDown numericUpDownYear;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.ComboBox comboBoxCarMake;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.ComboBox comboBoxCarModel;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox comboBoxEngineConfiguration;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Label label2;
    private NoiseVibrationHarshness.Views.PowertrainEditor.TyreSelectionTextBox _frontTyreSelectionTextBox;
    /// <summary>
    /// Shared by both tyre selection boxes to report their input errors.
    /// </summary>
    private System.Windows.Forms.ErrorProvider errorProvider;
    /// <summary>
    /// Bound through SelectedItem to SelectedTransmissionCode and filled from
    /// transmissionCodesBindingSource.
    /// </summary>
    private System.Windows.Forms.ComboBox _comboGearBoxCode;
    private System.Windows.Forms.Label _labelGearBoxCode;
    private System.Windows.Forms.Label label3;
    private NoiseVibrationHarshness.Views.PowertrainEditor.TyreSelectionTextBox _rearTyreSelectionTextBox;
    private System.Windows.Forms.Label lblRoadSpeedWarning;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Button ConfigurePidsButton;
    /// <summary>
    /// Root source for every binding in the control; the ViewModel setter assigns the model here.
    /// </summary>
    private System.Windows.Forms.BindingSource bindingSource;
    /// <summary>
    /// The designer chains these five sources to the root bindingSource, each through a list-valued
    /// DataMember.
    /// </summary>
    private System.Windows.Forms.BindingSource bindingSourceMakes;
    private System.Windows.Forms.BindingSource bindingSourceModels;
    private System.Windows.Forms.BindingSource bindingSourceVehicleCodes;
    private System.Windows.Forms.BindingSource bindingSourceEngineCodes;
    private System.Windows.Forms.BindingSource transmissionCodesBindingSource;
    #endregion  // Form Designer

    /// <summary>
    /// Mirrors the unhook done in the ViewModel setter, so the last assigned model drops its
    /// reference to this control.
    /// </summary>
    private void OnDisposed(object sender, EventArgs e)
    {
        if (_viewModel != null)
            _viewModel.PropertyChanged -= ViewModelPropertyChanged;
    }

    #region IPowertrainEditor Wrappers
    /// <summary>
    /// Allow the name of the UserControl to be assessed.
    /// </summary>
    string IPowertrainEditor.Name
    {
        // Explicit interface forwarding to Control.Name, which the designer sets to
        // "AdvancedPowertrainEditorView".
        get
        {
            return this.Name;
        }
        set
        {
            this.Name = value;
        }
    }

    /// <summary>
    /// Forwards to Control.Enabled; disabling the control also disables every child input
    /// regardless of the per-control states set above.
    /// </summary>
    bool IPowertrainEditor.Enabled
    {
        get
        {
            return this.Enabled;
        }
        set
        {
            this.Enabled = value;
        }
    }

    #endregion

}
