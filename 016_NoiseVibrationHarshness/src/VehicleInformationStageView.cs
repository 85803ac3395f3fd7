/*
 * Shows a wizard step for picking a vehicle. Five combo boxes take their lists from binding
 * sources chained off one root source that holds the view model, and each pick the user commits is
 * written straight back to that view model. The ViewModel setter must run after
 * InitializeComponent, because it swaps the designer's type placeholder for the real instance.
 * Showing the step raises MoveToTab with the vehicle-info tab. The add button opens a dialog and
 * passes the powertrain it returns to the view model's command.
 */
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.ViewModels.Wizard;

using System;
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;

internal class VehicleInformationStageView : BaseStepNoHelp, IMoveToTabNotifier
{
    private VehicleInformationStageViewModel _vehicleInformationStageViewModel;

    private IContainer components;
    private Label lblPromptNext;
    private Label label45;
    private ComboBox comboBoxModelCode;
    private ComboBox comboBoxEngineType;
    private Label label41;
    private Label label15;
    private ComboBox comboBoxCarMake;
    private Label label20;
    private ComboBox comboBoxCarModel;
    private ComboBox _comboGearBoxCode;
    private Label _labelGearBoxCode;
    private TextBox comboBoxEngineConfiguration;
    private Label label1;
    private Label label16;
    private NumericUpDown numericUpDownNumberOfCyclinders;
    private TextBox comboBoxPowerTrainType;
    private Label label19;
    private Label label21;
    private NumericUpDown numericUpDownYear;
    private Label label2;
    private Button addPowertrainButton;
    private BindingSource vehicleInformationStageViewModelBindingSource;
    private BindingSource makesBindingSource;
    private BindingSource modelsBindingSource;
    private BindingSource modelCodesBindingSource;
    private BindingSource engineCodesBindingSource;
    private BindingSource transmissionCodesBindingSource;

    /// <summary>
    /// GetRequiredService throws when no view model is registered, so this constructor cannot build
    /// the view without one.
    /// </summary>
    public VehicleInformationStageView(IServiceProvider services) : this(services.GetRequiredService<VehicleInformationStageViewModel>()) { }

    public VehicleInformationStageView(VehicleInformationStageViewModel vehicleInformationStageViewModel)
    {
        InitializeComponent();
        // InitializeComponent has to run first, because the setter writes to binding sources that
        // are still null until it creates them.
        ViewModel = vehicleInformationStageViewModel;
    }

    public event Action<NVHTab> MoveToTab;

    public VehicleInformationStageViewModel ViewModel
    {
        // The getter is private, so outside code can replace the view model but cannot read it
        // back through the view.
        private get => _vehicleInformationStageViewModel;
        set
        {
            _vehicleInformationStageViewModel = value;
            // Until this assignment the root source holds only the view-model type set in
            // InitializeComponent, so every list is empty until a real instance arrives.
            vehicleInformationStageViewModelBindingSource.DataSource = value;
            // Mono drops the DataMember that the designer gives each chained source while the root
            // initialises; naming them again once the view model is in place keeps the lists bound.
            makesBindingSource.DataMember = "Makes";
            modelsBindingSource.DataMember = "Models";
            modelCodesBindingSource.DataMember = "ModelCodes";
            engineCodesBindingSource.DataMember = "EngineCodes";
            transmissionCodesBindingSource.DataMember = "TransmissionCodes";
        }
    }

    /// <summary>
    /// The null-conditional call does nothing when no handler is attached.
    /// </summary>
    public void InvokeMoveToTabEvent(NVHTab tab) => MoveToTab?.Invoke(tab);

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        InvokeMoveToTabEvent(NVHTab.VehicleInfo);
    }

    /// <summary>
    /// Each handler casts the committed item to string and assigns it directly.
    /// SelectionChangeCommitted fires only for user picks, not for changes made by binding, and an
    /// empty selection casts to null.
    /// </summary>
    private void comboBoxCarMake_SelectionChangeCommitted(object sender, EventArgs e) =>
        ViewModel.SelectedMake = (string)comboBoxCarMake.SelectedItem;
    private void comboBoxCarModel_SelectionChangeCommitted(object sender, EventArgs e) =>
        ViewModel.SelectedModel = (string)comboBoxCarModel.SelectedItem;
    private void comboBoxModelCode_SelectionChangeCommitted(object sender, EventArgs e) =>
        ViewModel.SelectedModelCode = (string)comboBoxModelCode.SelectedItem;
    private void comboBoxEngineType_SelectionChangeCommitted(object sender, EventArgs e) =>
        ViewModel.SelectedEngineCode = (string)comboBoxEngineType.SelectedItem;
    private void comboBoxGearBoxCode_SelectionChangeCommitted(object sender, EventArgs e) =>
        ViewModel.SelectedTransmissionCode = (string)_comboGearBoxCode.SelectedItem;

    private void AddPowertrainButton_Click(object sender, EventArgs e)
    {
        using var newVehicleDialog = new AddNewVehicleDialog(ViewModel.PowertrainDatabase,
            ViewModel.VibrationSettings.TireCorrectionFactorLookup);
        // Any result but OK, such as Cancel, leaves the view model untouched.
        if (newVehicleDialog.ShowDialog(this) == DialogResult.OK)
        {
            // CanExecute serves as the duplicate check: when it rejects the powertrain, an error
            // box is shown and Execute is not run.
            if (!ViewModel.NewPowertrainCommand.CanExecute(newVehicleDialog.Powertrain))
            {
                MessageBox.Show(Resources.DatabaseCarExists,
                    Resources.DatabaseAddCarError, MessageBoxButtons.OK);
            }
            else
            {
                ViewModel.NewPowertrainCommand.Execute(newVehicleDialog.Powertrain);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The view model is disposed along with the view only on explicit disposal and only if it
        // implements IDisposable.
        if (disposing)
        {
            (ViewModel as IDisposable)?.Dispose();
        }

        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Each chained source gets its DataMember before its DataSource, inside BeginInit and EndInit.
    /// The cylinder input is capped at 16 with a default of 4, and the year input at 3000 with a
    /// default of 2009.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(VehicleInformationStageView));
        label2 = new Label();
        lblPromptNext = new Label();
        label45 = new Label();
        comboBoxModelCode = new ComboBox();
        vehicleInformationStageViewModelBindingSource = new BindingSource(components);
        modelCodesBindingSource = new BindingSource(components);
        comboBoxEngineType = new ComboBox();
        engineCodesBindingSource = new BindingSource(components);
        label41 = new Label();
        label15 = new Label();
        comboBoxCarMake = new ComboBox();
        makesBindingSource = new BindingSource(components);
        label20 = new Label();
        comboBoxCarModel = new ComboBox();
        modelsBindingSource = new BindingSource(components);
        _comboGearBoxCode = new ComboBox();
        transmissionCodesBindingSource = new BindingSource(components);
        _labelGearBoxCode = new Label();
        comboBoxEngineConfiguration = new TextBox();
        label1 = new Label();
        label16 = new Label();
        numericUpDownNumberOfCyclinders = new NumericUpDown();
        comboBoxPowerTrainType = new TextBox();
        label19 = new Label();
        label21 = new Label();
        numericUpDownYear = new NumericUpDown();
        addPowertrainButton = new Button();
        ((ISupportInitialize)vehicleInformationStageViewModelBindingSource).BeginInit();
        ((ISupportInitialize)modelCodesBindingSource).BeginInit();
        ((ISupportInitialize)engineCodesBindingSource).BeginInit();
        ((ISupportInitialize)makesBindingSource).BeginInit();
        ((ISupportInitialize)modelsBindingSource).BeginInit();
        ((ISupportInitialize)transmissionCodesBindingSource).BeginInit();
        ((ISupportInitialize)numericUpDownNumberOfCyclinders).BeginInit();
        ((ISupportInitialize)numericUpDownYear).BeginInit();
        SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(Description, "Description");
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(lblPromptNext, "lblPromptNext");
        lblPromptNext.Name = "lblPromptNext";
        // 
        // label45
        // 
        resources.ApplyResources(label45, "label45");
        label45.Name = "label45";
        // 
        // comboBoxModelCode
        // 
        comboBoxModelCode.DataBindings.Add(new Binding("SelectedItem", vehicleInformationStageViewModelBindingSource, "SelectedModelCode", true, DataSourceUpdateMode.OnPropertyChanged));
        comboBoxModelCode.DataSource = modelCodesBindingSource;
        comboBoxModelCode.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxModelCode.FormattingEnabled = true;
        resources.ApplyResources(comboBoxModelCode, "comboBoxModelCode");
        comboBoxModelCode.Name = "comboBoxModelCode";
        comboBoxModelCode.SelectionChangeCommitted += comboBoxModelCode_SelectionChangeCommitted;
        // 
        // vehicleInformationStageViewModelBindingSource
        // 
        vehicleInformationStageViewModelBindingSource.DataSource = typeof(VehicleInformationStageViewModel);
        // 
        // modelCodesBindingSource
        // 
        modelCodesBindingSource.DataMember = "ModelCodes";
        modelCodesBindingSource.DataSource = vehicleInformationStageViewModelBindingSource;
        // 
        // comboBoxEngineType
        // 
        comboBoxEngineType.DataBindings.Add(new Binding("SelectedItem", vehicleInformationStageViewModelBindingSource, "SelectedEngineCode", true, DataSourceUpdateMode.OnPropertyChanged));
        comboBoxEngineType.DataSource = engineCodesBindingSource;
        comboBoxEngineType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxEngineType.FormattingEnabled = true;
        resources.ApplyResources(comboBoxEngineType, "comboBoxEngineType");
        comboBoxEngineType.Name = "comboBoxEngineType";
        comboBoxEngineType.SelectionChangeCommitted += comboBoxEngineType_SelectionChangeCommitted;
        // 
        // engineCodesBindingSource
        // 
        engineCodesBindingSource.DataMember = "EngineCodes";
        engineCodesBindingSource.DataSource = vehicleInformationStageViewModelBindingSource;
        // 
        // label41
        // 
        resources.ApplyResources(label41, "label41");
        label41.Name = "label41";
        // 
        // label15
        // 
        resources.ApplyResources(label15, "label15");
        label15.Name = "label15";
        // 
        // comboBoxCarMake
        // 
        comboBoxCarMake.DataBindings.Add(new Binding("SelectedItem", vehicleInformationStageViewModelBindingSource, "SelectedMake", true, DataSourceUpdateMode.OnPropertyChanged));
        comboBoxCarMake.DataSource = makesBindingSource;
        comboBoxCarMake.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxCarMake.FormattingEnabled = true;
        resources.ApplyResources(comboBoxCarMake, "comboBoxCarMake");
        comboBoxCarMake.Name = "comboBoxCarMake";
        comboBoxCarMake.SelectionChangeCommitted += comboBoxCarMake_SelectionChangeCommitted;
        // 
        // makesBindingSource
        // 
        makesBindingSource.DataMember = "Makes";
        makesBindingSource.DataSource = vehicleInformationStageViewModelBindingSource;
        // 
        // label20
        // 
        resources.ApplyResources(label20, "label20");
        label20.Name = "label20";
        // 
        // comboBoxCarModel
        // 
        comboBoxCarModel.DataBindings.Add(new Binding("SelectedItem", vehicleInformationStageViewModelBindingSource, "SelectedModel", true, DataSourceUpdateMode.OnPropertyChanged));
        comboBoxCarModel.DataSource = modelsBindingSource;
        comboBoxCarModel.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxCarModel.FormattingEnabled = true;
        resources.ApplyResources(comboBoxCarModel, "comboBoxCarModel");
        comboBoxCarModel.Name = "comboBoxCarModel";
        comboBoxCarModel.SelectionChangeCommitted += comboBoxCarModel_SelectionChangeCommitted;
        // 
        // modelsBindingSource
        // 
        modelsBindingSource.DataMember = "Models";
        modelsBindingSource.DataSource = vehicleInformationStageViewModelBindingSource;
        // 
        // _comboGearBoxCode
        // 
        _comboGearBoxCode.DataBindings.Add(new Binding("SelectedItem", vehicleInformationStageViewModelBindingSource, "SelectedTransmissionCode", true, DataSourceUpdateMode.OnPropertyChanged));
        _comboGearBoxCode.DataSource = transmissionCodesBindingSource;
        _comboGearBoxCode.DropDownStyle = ComboBoxStyle.DropDownList;
        _comboGearBoxCode.FormattingEnabled = true;
        resources.ApplyResources(_comboGearBoxCode, "_comboGearBoxCode");
        _comboGearBoxCode.Name = "_comboGearBoxCode";
        _comboGearBoxCode.SelectionChangeCommitted += comboBoxGearBoxCode_SelectionChangeCommitted;
        // 
        // transmissionCodesBindingSource
        // 
        transmissionCodesBindingSource.DataMember = "TransmissionCodes";
        transmissionCodesBindingSource.DataSource = vehicleInformationStageViewModelBindingSource;
        // 
        // _labelGearBoxCode
        // 
        resources.ApplyResources(_labelGearBoxCode, "_labelGearBoxCode");
        _labelGearBoxCode.Name = "_labelGearBoxCode";
        // 
        // comboBoxEngineConfiguration
        // 
        comboBoxEngineConfiguration.DataBindings.Add(new Binding("Text", vehicleInformationStageViewModelBindingSource, "EngineConfiguration", true));
        resources.ApplyResources(comboBoxEngineConfiguration, "comboBoxEngineConfiguration");
        comboBoxEngineConfiguration.Name = "comboBoxEngineConfiguration";
        comboBoxEngineConfiguration.ReadOnly = true;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // label16
        // 
        resources.ApplyResources(label16, "label16");
        label16.Name = "label16";
        // 
        // numericUpDownNumberOfCyclinders
        // 
        numericUpDownNumberOfCyclinders.DataBindings.Add(new Binding("Value", vehicleInformationStageViewModelBindingSource, "CylinderCount", true));
        resources.ApplyResources(numericUpDownNumberOfCyclinders, "numericUpDownNumberOfCyclinders");
        numericUpDownNumberOfCyclinders.Maximum = 16;
        numericUpDownNumberOfCyclinders.Name = "numericUpDownNumberOfCyclinders";
        numericUpDownNumberOfCyclinders.Value = 4;
        // 
        // comboBoxPowerTrainType
        // 
        comboBoxPowerTrainType.DataBindings.Add(new Binding("Text", vehicleInformationStageViewModelBindingSource, "TransmissionDriveType", true));
        resources.ApplyResources(comboBoxPowerTrainType, "comboBoxPowerTrainType");
        comboBoxPowerTrainType.Name = "comboBoxPowerTrainType";
        comboBoxPowerTrainType.ReadOnly = true;
        // 
        // label19
        // 
        resources.ApplyResources(label19, "label19");
        label19.Name = "label19";
        // 
        // label21
        // 
        resources.ApplyResources(label21, "label21");
        label21.Name = "label21";
        // 
        // numericUpDownYear
        // 
        numericUpDownYear.DataBindings.Add(new Binding("Value", vehicleInformationStageViewModelBindingSource, "Year", true));
        resources.ApplyResources(numericUpDownYear, "numericUpDownYear");
        numericUpDownYear.Maximum = 3000;
        numericUpDownYear.Name = "numericUpDownYear";
        numericUpDownYear.Value = 2009;
        // 
        // addPowertrainButton
        // 
        resources.ApplyResources(addPowertrainButton, "button1");
        addPowertrainButton.Name = "button1";
        addPowertrainButton.UseVisualStyleBackColor = true;
        addPowertrainButton.Click += AddPowertrainButton_Click;
        // 
        // VehicleInformationStageView
        // 
        Controls.Add(addPowertrainButton);
        Controls.Add(_comboGearBoxCode);
        Controls.Add(_labelGearBoxCode);
        Controls.Add(comboBoxEngineConfiguration);
        Controls.Add(label1);
        Controls.Add(label16);
        Controls.Add(numericUpDownNumberOfCyclinders);
        Controls.Add(comboBoxPowerTrainType);
        Controls.Add(label19);
        Controls.Add(label21);
        Controls.Add(numericUpDownYear);
        Controls.Add(label45);
        Controls.Add(comboBoxModelCode);
        Controls.Add(comboBoxEngineType);
        Controls.Add(label41);
        Controls.Add(label15);
        Controls.Add(comboBoxCarMake);
        Controls.Add(label20);
        Controls.Add(comboBoxCarModel);
        Controls.Add(lblPromptNext);
        Controls.Add(label2);
        Name = "VehicleInformationStageView";
        resources.ApplyResources(this, "$this");
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(label2, 0);
        Controls.SetChildIndex(lblPromptNext, 0);
        Controls.SetChildIndex(comboBoxCarModel, 0);
        Controls.SetChildIndex(label20, 0);
        Controls.SetChildIndex(comboBoxCarMake, 0);
        Controls.SetChildIndex(label15, 0);
        Controls.SetChildIndex(label41, 0);
        Controls.SetChildIndex(comboBoxEngineType, 0);
        Controls.SetChildIndex(comboBoxModelCode, 0);
        Controls.SetChildIndex(label45, 0);
        Controls.SetChildIndex(numericUpDownYear, 0);
        Controls.SetChildIndex(label21, 0);
        Controls.SetChildIndex(label19, 0);
        Controls.SetChildIndex(comboBoxPowerTrainType, 0);
        Controls.SetChildIndex(numericUpDownNumberOfCyclinders, 0);
        Controls.SetChildIndex(label16, 0);
        Controls.SetChildIndex(label1, 0);
        Controls.SetChildIndex(comboBoxEngineConfiguration, 0);
        Controls.SetChildIndex(_labelGearBoxCode, 0);
        Controls.SetChildIndex(_comboGearBoxCode, 0);
        Controls.SetChildIndex(addPowertrainButton, 0);
        ((ISupportInitialize)vehicleInformationStageViewModelBindingSource).EndInit();
        ((ISupportInitialize)modelCodesBindingSource).EndInit();
        ((ISupportInitialize)engineCodesBindingSource).EndInit();
        ((ISupportInitialize)makesBindingSource).EndInit();
        ((ISupportInitialize)modelsBindingSource).EndInit();
        ((ISupportInitialize)transmissionCodesBindingSource).EndInit();
        ((ISupportInitialize)numericUpDownNumberOfCyclinders).EndInit();
        ((ISupportInitialize)numericUpDownYear).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
