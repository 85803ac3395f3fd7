/*
 * A WinForms panel where the user enters a vehicle's make, model, engine, gearbox ratios and
 * tyres, and builds a validated IPowertrain from them. The constructor fills the combo boxes from
 * helper classes. Make names load from the PowertrainCollection when the control is created.
 * Handlers on the transmission type, gear count and drive type keep the right ratio boxes enabled.
 * On Add, GetCurrentValue reads every control, builds Transmission, Engine and Powertrain objects
 * and validates them, then passes the result to NewVehicleCreated subscribers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.PowertrainEditor;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    /// <summary>
    /// Enables the selection of a car's make and model.
    /// </summary>
    public class CarMakeAndModelPanel : UserControl
    {
        /// <summary>
        /// Gear count used for CVT and Hybrid gearboxes, where the gear count box is locked.
        /// </summary>
        const int GearsCountDefault = 1;
        /// <summary>
        /// Gear count set for all other gearbox types; the user can still raise it to the designer
        /// maximum of 8.
        /// </summary>
        const int GearsCountMaximum = 5;

        private readonly PowertrainCollection _nvhVehicleDatabase;
        /// <summary>
        /// Ratio boxes in gear order, so index i holds gear i+1; filled once in the constructor and
        /// read by the toggle and ratio methods.
        /// </summary>
        private readonly NumericUpDown[] _transaxelNumericUpDowns;
        /// <summary>
        /// Shared with both tyre boxes and reused by Tire.Create when the vehicle is built.
        /// </summary>
        private readonly TireCorrectionFactorsLookup _tireCorrectionFactorsLookup;

        private IContainer components;
        private ComboBox comboBoxModelCode;
        private ComboBox comboBoxEngineType;
        private NumericUpDown numericUpDownNumberOfCyclinders;
        private ComboBox comboBoxPowerTrainType;
        private NumericUpDown numericUpDownYear;
        private ComboBox comboBoxCarMake;
        private ComboBox comboBoxCarModel;
        private GroupBox groupBox1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label48;
        private NumericUpDown numericUpDownRearDifRatio;
        private Label label47;
        private Label label46;
        private NumericUpDown numericUpDownFinalDriveAxle5_6;
        private Label label40;
        private NumericUpDown numericUpDownTransaxelGearRatio8;
        private Label label43;
        private NumericUpDown numericUpDownTransferRatio;
        private Label label44;
        private NumericUpDown numericUpDownGearCount;
        private Label label36;
        private Label label35;
        private ComboBox comboBoxTransmissionType;
        private Label label33;
        private NumericUpDown numericUpDownTransaxelGearRatio7;
        private Label label32;
        private NumericUpDown numericUpDownTransaxelGearRatio6;
        private Label label31;
        private NumericUpDown numericUpDownTransaxelGearRatio5;
        private Label label30;
        private NumericUpDown numericUpDownTransaxelGearRatio4;
        private Label label29;
        private NumericUpDown numericUpDownTransaxelGearRatio3;
        private Label label28;
        private NumericUpDown numericUpDownTransaxelGearRatio2;
        private Label label27;
        private NumericUpDown numericUpDownFinalDriveAxle1_4;
        private Label label18;
        private NumericUpDown numericUpDownTransaxelGearRatio1;
        private Label label17;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Button buttonAdd;
        private Button buttonCancel;
        private ComboBox comboBoxEngineConfiguration;
        private GroupBox groupBox4;
        private TyreSelectionTextBox _frontTyreSelectionTextBox;
        private TyreSelectionTextBox _rearTyreSelectionTextBox;

        /// <summary>
        /// The order matters: the ratio-box array must exist before the gear count changes, because
        /// the ValueChanged handler indexes into it. Setting the gear count to 5 may not raise
        /// ValueChanged when the designer already set 5, so ToggleTransaxelNumericUpDowns is called
        /// directly. Selecting transmission type 0 then runs its handler, which can overwrite the
        /// gear count with 1 for CVT or Hybrid.
        /// </summary>
        public CarMakeAndModelPanel(PowertrainCollection nvhVehicleDatabase, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            InitializeComponent();

            _tireCorrectionFactorsLookup = tireCorrectionFactorsLookup;
            _frontTyreSelectionTextBox.TyreCorrectionFactorsLookup = tireCorrectionFactorsLookup;
            _rearTyreSelectionTextBox.TyreCorrectionFactorsLookup = tireCorrectionFactorsLookup;

            _nvhVehicleDatabase = nvhVehicleDatabase;
            _transaxelNumericUpDowns = GetTransaxelNumericUpDowns();

            InitializeComboBoxes();

            numericUpDownGearCount.Value = GearsCountMaximum;
            ToggleTransaxelNumericUpDowns(GearsCountMaximum);
            comboBoxTransmissionType.SelectedIndex = 0;
        }

        /// <summary>
        /// Raised with the new IPowertrain as sender, not the panel.
        /// </summary>
        public event EventHandler NewVehicleCreated;

        /// <summary>
        /// Forwards the cancel button as sender.
        /// </summary>
        public event EventHandler Cancelled;

        /// <summary>
        /// Maps the drive combo's index through TransmissionConfiguration rather than casting it.
        /// </summary>
        TransmissionDriveType TransmissionDrive
        {
            get
            {
                return TransmissionConfiguration.ConvertSelectedIndexToTransmission(comboBoxPowerTrainType.SelectedIndex);
            }
        }

        /// <summary>
        /// Makes are loaded here rather than in the constructor, so they are read once the control
        /// is being created.
        /// </summary>
        protected override void OnCreateControl()
        {
            LoadCarMakes();
            base.OnCreateControl();
        }

        /// <summary>
        /// Setting SelectedIndex to 0 throws ArgumentOutOfRangeException if a helper returns no
        /// items. On the drive combo it also fires UpdateControlState.
        /// </summary>
        private void InitializeComboBoxes()
        {
            comboBoxEngineConfiguration.Items.AddRange(EngineConfigurationHelper.GetEngineConfigurations());
            comboBoxEngineConfiguration.SelectedIndex = 0;

            comboBoxPowerTrainType.Items.AddRange(TransmissionConfiguration.GetTransmissionConfigurations());
            comboBoxPowerTrainType.SelectedIndex = 0;
        }

        /// <summary>
        /// Needs at least one make in the collection, otherwise selecting index 0 throws.
        /// </summary>
        private void LoadCarMakes()
        {
            comboBoxCarMake.Items.AddRange(_nvhVehicleDatabase.GetMakes().ToArray());
            comboBoxCarMake.SelectedIndex = 0;
        }

        private NumericUpDown[] GetTransaxelNumericUpDowns()
        {
            var numericUpDowns = new NumericUpDown[]
            {
                numericUpDownTransaxelGearRatio1,
                numericUpDownTransaxelGearRatio2,
                numericUpDownTransaxelGearRatio3,
                numericUpDownTransaxelGearRatio4,
                numericUpDownTransaxelGearRatio5,
                numericUpDownTransaxelGearRatio6,
                numericUpDownTransaxelGearRatio7,
                numericUpDownTransaxelGearRatio8
            };

            return numericUpDowns;
        }

        /// <summary>
        /// With no subscriber nothing is built or validated. Only InvalidPowertrainException is
        /// caught and shown; any other exception propagates.
        /// </summary>
        void ButtonAddClick(object sender, EventArgs e)
        {
            if (NewVehicleCreated != null)
            {
                try
                {
                    IPowertrain newVehicle = GetCurrentValue();
                    NewVehicleCreated?.Invoke(newVehicle, e);
                }
                catch (InvalidPowertrainException ex)
                {
                    // The formatted message is traced at error level and shown to the user, and no
                    // event is raised.
                    string message = string.Format(MelnoZa.Common.Properties.Resources.CarMakeAndModelPanel_buttonAdd_Click_Unable_to_create_new_vehicle__Details___0_, ex.Message);
                    Velbebex.Common.Tracer.WriteLine(TraceLevel.Error, message, true);
                    MessageBox.Show(message);
                }
            }
        }

        void ButtonCancelClick(object sender, EventArgs e)
        {
            Cancelled?.Invoke(sender, e);
        }

        /// <summary>
        /// Raised both by the user and by ComboBoxTransmissionTypeSelectedIndexChanged, so the
        /// enabled ratio boxes follow either source.
        /// </summary>
        void NumericUpDownGearCountValueChanged(object sender, EventArgs e)
        {
            int currentGearCount = (int)(sender as NumericUpDown).Value;
            ToggleTransaxelNumericUpDowns(currentGearCount);
        }

        /// <summary>
        /// For example, 5 gears enables boxes 0 to 4 and disables 5 to 7. Disabled boxes keep their
        /// values.
        /// </summary>
        private void ToggleTransaxelNumericUpDowns(int numberOfGearsSelected)
        {
            for (int i = 0; i < _transaxelNumericUpDowns.Length; ++i)
            {
                _transaxelNumericUpDowns[i].Enabled = (i < numberOfGearsSelected);
            }
        }

        /// <summary>
        /// The result is only as long as the gear count, e.g. 3 gears reads gears 1 to 3 and
        /// ignores boxes 4 to 8 even if they hold values. Decimal values are converted to double.
        /// </summary>
        private double[] GetTransaxelRatios()
        {
            int gearCount = (int)numericUpDownGearCount.Value;
            double[] transaxelRatios = new double[gearCount];

            for (int i = 0; i < gearCount; ++i)
            {
                transaxelRatios[i] = (double)_transaxelNumericUpDowns[i].Value;
            }

            return transaxelRatios;
        }

        /// <summary>
        /// Fixed order: axle 1_4, axle 5_6, transfer, rear diff. All four are read whether or not
        /// their box is enabled.
        /// </summary>
        private double[] GetFinalDriveRatios()
        {
            double[] finalDriveRatios =
            {
                (double) numericUpDownFinalDriveAxle1_4.Value,
                (double) numericUpDownFinalDriveAxle5_6.Value,
                (double) numericUpDownTransferRatio.Value,
                (double) numericUpDownRearDifRatio.Value
            };
            return finalDriveRatios;
        }

        /// <summary>
        /// Collects all inputs into a Powertrain and returns it only when Validate returns an empty
        /// string. Otherwise it throws InvalidPowertrainException carrying that message, which
        /// ButtonAddClick catches.
        /// </summary>
        private IPowertrain GetCurrentValue()
        {
            double[] transaxelGearRatios = GetTransaxelRatios();
            double[] finalDriveAxleRatios = GetFinalDriveRatios();

            // Text is read rather than SelectedItem, so typed values not in the lists are
            // accepted.
            string make = comboBoxCarMake.Text;
            string model = comboBoxCarModel.Text;
            string modelCode = comboBoxModelCode.Text;
            string submodel = string.Empty;
            string version = comboBoxEngineType.Text;
            Tire frontTire = Tire.Create(_frontTyreSelectionTextBox.Text, _tireCorrectionFactorsLookup);
            Tire rearTire = Tire.Create(_rearTyreSelectionTextBox.Text, _tireCorrectionFactorsLookup);

            EngineConfiguration engineConfiguration = EngineConfigurationHelper.FindKey((string)comboBoxEngineConfiguration.SelectedItem);
            int cylinders = Convert.ToInt32(numericUpDownNumberOfCyclinders.Value);
            TransmissionGearType transmissionGearType = (TransmissionGearType)comboBoxTransmissionType.SelectedIndex;
            // Unlike the TransmissionDrive property, this casts the index directly to the enum.
            TransmissionDriveType transmissionType = (TransmissionDriveType)comboBoxPowerTrainType.SelectedIndex;
            var transmission = new Transmission(transaxelGearRatios, finalDriveAxleRatios, transmissionType, submodel, transmissionGearType);

            // The engine type is always EngineType.Diesel; no control on the panel chooses it.
            var engine = new Engine(version, EngineType.Diesel, cylinders, engineConfiguration);

            var vehicle = new Powertrain(new Model(make, model, modelCode), engine, transmission, frontTire, rearTire);
            string errorMessage = vehicle.Validate();

            if (errorMessage == string.Empty)
            {
                return vehicle;
            }
            else
            {
                throw new InvalidPowertrainException(errorMessage);
            }
        }

        private void ComboBoxPowerTrainTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControlState();
        }

        /// <summary>
        /// Front-wheel drive breaks out of the switch to the line after it, which disables the
        /// transfer and rear diff boxes. The other cases return early, and an unknown drive type
        /// leaves every state unchanged.
        /// </summary>
        private void UpdateControlState()
        {
            TransmissionDriveType driveType = TransmissionDrive;
            switch (driveType)
            {
                case TransmissionDriveType.FrontWheelDrive:
                    numericUpDownFinalDriveAxle1_4.Enabled = numericUpDownFinalDriveAxle5_6.Enabled = true;
                    break;

                case TransmissionDriveType.RearWheelDrive:
                    numericUpDownFinalDriveAxle5_6.Enabled = numericUpDownFinalDriveAxle1_4.Enabled = false;
                    numericUpDownRearDifRatio.Enabled = true;
                    numericUpDownTransferRatio.Enabled = false;
                    return;

                case TransmissionDriveType.FourWheelDrive:
                    numericUpDownRearDifRatio.Enabled = numericUpDownFinalDriveAxle1_4.Enabled = numericUpDownFinalDriveAxle5_6.Enabled = true;
                    numericUpDownTransferRatio.Enabled = true;
                    return;

                case TransmissionDriveType.AllWheelDrive:
                    numericUpDownRearDifRatio.Enabled = numericUpDownFinalDriveAxle1_4.Enabled = numericUpDownFinalDriveAxle5_6.Enabled = true;
                    numericUpDownTransferRatio.Enabled = true;
                    // This runs on every switch to all-wheel drive, so any value typed earlier is
                    // replaced.
                    numericUpDownTransferRatio.Value = decimal.One;      // Transfer ratio should be initialized to 1 if all-wheel drive selected
                    return;

                default:
                    return;
            }

            // front-wheel drive: disable transfer ratio and rear diff ratio changes
            numericUpDownTransferRatio.Enabled = numericUpDownRearDifRatio.Enabled = false;
        }

        /// <summary>
        /// CVT or Hybrid sets the count to 1 and locks it; any other type sets 5 and unlocks it.
        /// The Value change fires NumericUpDownGearCountValueChanged, which updates the ratio
        /// boxes.
        /// </summary>
        private void ComboBoxTransmissionTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            TransmissionGearType transmissionGearType = (TransmissionGearType)comboBoxTransmissionType.SelectedIndex;
            bool useDynamicGears = !(transmissionGearType == TransmissionGearType.CVT || transmissionGearType == TransmissionGearType.Hybrid);

            numericUpDownGearCount.Value = useDynamicGears ? GearsCountMaximum : GearsCountDefault;
            numericUpDownGearCount.Enabled = useDynamicGears;
        }

        /// <summary>
        /// Disposes the designer component container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: texts and positions come from the resource file, four handlers are
        /// wired here, and the gear ratio boxes allow 0 to 20 with three decimals and a 0.1 step.
        /// Layout is suspended while children are added and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CarMakeAndModelPanel));
            this.comboBoxEngineConfiguration = new ComboBox();
            this.comboBoxModelCode = new ComboBox();
            this.comboBoxEngineType = new ComboBox();
            this.numericUpDownNumberOfCyclinders = new NumericUpDown();
            this.comboBoxPowerTrainType = new ComboBox();
            this.numericUpDownYear = new NumericUpDown();
            this.comboBoxCarMake = new ComboBox();
            this.comboBoxCarModel = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.label48 = new Label();
            this.numericUpDownRearDifRatio = new NumericUpDown();
            this.label47 = new Label();
            this.label46 = new Label();
            this.numericUpDownFinalDriveAxle5_6 = new NumericUpDown();
            this.label40 = new Label();
            this.numericUpDownTransaxelGearRatio8 = new NumericUpDown();
            this.label43 = new Label();
            this.numericUpDownTransferRatio = new NumericUpDown();
            this.label44 = new Label();
            this.numericUpDownGearCount = new NumericUpDown();
            this.label36 = new Label();
            this.label35 = new Label();
            this.comboBoxTransmissionType = new ComboBox();
            this.label33 = new Label();
            this.numericUpDownTransaxelGearRatio7 = new NumericUpDown();
            this.label32 = new Label();
            this.numericUpDownTransaxelGearRatio6 = new NumericUpDown();
            this.label31 = new Label();
            this.numericUpDownTransaxelGearRatio5 = new NumericUpDown();
            this.label30 = new Label();
            this.numericUpDownTransaxelGearRatio4 = new NumericUpDown();
            this.label29 = new Label();
            this.numericUpDownTransaxelGearRatio3 = new NumericUpDown();
            this.label28 = new Label();
            this.numericUpDownTransaxelGearRatio2 = new NumericUpDown();
            this.label27 = new Label();
            this.numericUpDownFinalDriveAxle1_4 = new NumericUpDown();
            this.label18 = new Label();
            this.numericUpDownTransaxelGearRatio1 = new NumericUpDown();
            this.label17 = new Label();
            this.groupBox2 = new GroupBox();
            this.groupBox3 = new GroupBox();
            this.buttonAdd = new Button();
            this.buttonCancel = new Button();
            this.groupBox4 = new GroupBox();
            this._rearTyreSelectionTextBox = new TyreSelectionTextBox();
            this._frontTyreSelectionTextBox = new TyreSelectionTextBox();
            ((ISupportInitialize)(this.numericUpDownNumberOfCyclinders)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownYear)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownRearDifRatio)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownFinalDriveAxle5_6)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio8)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransferRatio)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownGearCount)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio7)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio6)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio5)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio4)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio3)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio2)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownFinalDriveAxle1_4)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxEngineConfiguration
            // 
            this.comboBoxEngineConfiguration.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxEngineConfiguration, "comboBoxEngineConfiguration");
            this.comboBoxEngineConfiguration.Name = "comboBoxEngineConfiguration";
            // 
            // comboBoxModelCode
            // 
            this.comboBoxModelCode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxModelCode, "comboBoxModelCode");
            this.comboBoxModelCode.Name = "comboBoxModelCode";
            // 
            // comboBoxEngineType
            // 
            this.comboBoxEngineType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxEngineType, "comboBoxEngineType");
            this.comboBoxEngineType.Name = "comboBoxEngineType";
            // 
            // numericUpDownNumberOfCyclinders
            // 
            resources.ApplyResources(this.numericUpDownNumberOfCyclinders, "numericUpDownNumberOfCyclinders");
            this.numericUpDownNumberOfCyclinders.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
            this.numericUpDownNumberOfCyclinders.Name = "numericUpDownNumberOfCyclinders";
            this.numericUpDownNumberOfCyclinders.Value = new decimal(new int[] { 4, 0, 0, 0 });
            // 
            // comboBoxPowerTrainType
            // 
            this.comboBoxPowerTrainType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPowerTrainType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPowerTrainType, "comboBoxPowerTrainType");
            this.comboBoxPowerTrainType.Name = "comboBoxPowerTrainType";
            this.comboBoxPowerTrainType.SelectedIndexChanged += new EventHandler(this.ComboBoxPowerTrainTypeSelectedIndexChanged);
            // 
            // numericUpDownYear
            // 
            resources.ApplyResources(this.numericUpDownYear, "numericUpDownYear");
            this.numericUpDownYear.Maximum = new decimal(new int[] { 3000, 0, 0, 0 });
            this.numericUpDownYear.Minimum = new decimal(new int[] { 1900, 0, 0, 0 });
            this.numericUpDownYear.Name = "numericUpDownYear";
            this.numericUpDownYear.Value = new decimal(new int[] { 2009, 0, 0, 0 });
            // 
            // comboBoxCarMake
            // 
            this.comboBoxCarMake.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxCarMake, "comboBoxCarMake");
            this.comboBoxCarMake.Name = "comboBoxCarMake";
            // 
            // comboBoxCarModel
            // 
            this.comboBoxCarModel.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxCarModel, "comboBoxCarModel");
            this.comboBoxCarModel.Name = "comboBoxCarModel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxEngineConfiguration);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.comboBoxModelCode);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.comboBoxEngineType);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.numericUpDownNumberOfCyclinders);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.comboBoxPowerTrainType);
            this.groupBox1.Controls.Add(this.comboBoxCarMake);
            this.groupBox1.Controls.Add(this.comboBoxCarModel);
            this.groupBox1.Controls.Add(this.numericUpDownYear);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label48
            // 
            resources.ApplyResources(this.label48, "label48");
            this.label48.Name = "label48";
            // 
            // numericUpDownRearDifRatio
            // 
            this.numericUpDownRearDifRatio.DecimalPlaces = 3;
            resources.ApplyResources(this.numericUpDownRearDifRatio, "numericUpDownRearDifRatio");
            this.numericUpDownRearDifRatio.Name = "numericUpDownRearDifRatio";
            // 
            // label47
            // 
            resources.ApplyResources(this.label47, "label47");
            this.label47.Name = "label47";
            // 
            // label46
            // 
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            // 
            // numericUpDownFinalDriveAxle5_6
            // 
            this.numericUpDownFinalDriveAxle5_6.DecimalPlaces = 3;
            this.numericUpDownFinalDriveAxle5_6.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownFinalDriveAxle5_6, "numericUpDownFinalDriveAxle5_6");
            this.numericUpDownFinalDriveAxle5_6.Name = "numericUpDownFinalDriveAxle5_6";
            // 
            // label40
            // 
            resources.ApplyResources(this.label40, "label40");
            this.label40.Name = "label40";
            // 
            // numericUpDownTransaxelGearRatio8
            // 
            this.numericUpDownTransaxelGearRatio8.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio8.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio8, "numericUpDownTransaxelGearRatio8");
            this.numericUpDownTransaxelGearRatio8.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio8.Name = "numericUpDownTransaxelGearRatio8";
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // numericUpDownTransferRatio
            // 
            this.numericUpDownTransferRatio.DecimalPlaces = 3;
            resources.ApplyResources(this.numericUpDownTransferRatio, "numericUpDownTransferRatio");
            this.numericUpDownTransferRatio.Name = "numericUpDownTransferRatio";
            // 
            // label44
            // 
            resources.ApplyResources(this.label44, "label44");
            this.label44.Name = "label44";
            // 
            // numericUpDownGearCount
            // 
            resources.ApplyResources(this.numericUpDownGearCount, "numericUpDownGearCount");
            this.numericUpDownGearCount.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
            this.numericUpDownGearCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownGearCount.Name = "numericUpDownGearCount";
            this.numericUpDownGearCount.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.numericUpDownGearCount.ValueChanged += new EventHandler(this.NumericUpDownGearCountValueChanged);
            // 
            // label36
            // 
            resources.ApplyResources(this.label36, "label36");
            this.label36.Name = "label36";
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // comboBoxTransmissionType
            // 
            this.comboBoxTransmissionType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTransmissionType.FormattingEnabled = true;
            this.comboBoxTransmissionType.Items.AddRange(new object[] {
                resources.GetString("comboBoxTransmissionType.Items"),
                resources.GetString("comboBoxTransmissionType.Items1"),
                resources.GetString("comboBoxTransmissionType.Items2"),
                resources.GetString("comboBoxTransmissionType.Items3")});
            resources.ApplyResources(this.comboBoxTransmissionType, "comboBoxTransmissionType");
            this.comboBoxTransmissionType.Name = "comboBoxTransmissionType";
            this.comboBoxTransmissionType.SelectedIndexChanged += new EventHandler(this.ComboBoxTransmissionTypeSelectedIndexChanged);
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // numericUpDownTransaxelGearRatio7
            // 
            this.numericUpDownTransaxelGearRatio7.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio7.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio7, "numericUpDownTransaxelGearRatio7");
            this.numericUpDownTransaxelGearRatio7.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio7.Name = "numericUpDownTransaxelGearRatio7";
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // numericUpDownTransaxelGearRatio6
            // 
            this.numericUpDownTransaxelGearRatio6.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio6.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio6, "numericUpDownTransaxelGearRatio6");
            this.numericUpDownTransaxelGearRatio6.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio6.Name = "numericUpDownTransaxelGearRatio6";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // numericUpDownTransaxelGearRatio5
            // 
            this.numericUpDownTransaxelGearRatio5.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio5.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio5, "numericUpDownTransaxelGearRatio5");
            this.numericUpDownTransaxelGearRatio5.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio5.Name = "numericUpDownTransaxelGearRatio5";
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // numericUpDownTransaxelGearRatio4
            // 
            this.numericUpDownTransaxelGearRatio4.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio4.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio4, "numericUpDownTransaxelGearRatio4");
            this.numericUpDownTransaxelGearRatio4.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio4.Name = "numericUpDownTransaxelGearRatio4";
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // numericUpDownTransaxelGearRatio3
            // 
            this.numericUpDownTransaxelGearRatio3.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio3.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio3, "numericUpDownTransaxelGearRatio3");
            this.numericUpDownTransaxelGearRatio3.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio3.Name = "numericUpDownTransaxelGearRatio3";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // numericUpDownTransaxelGearRatio2
            // 
            this.numericUpDownTransaxelGearRatio2.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio2.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio2, "numericUpDownTransaxelGearRatio2");
            this.numericUpDownTransaxelGearRatio2.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio2.Name = "numericUpDownTransaxelGearRatio2";
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // numericUpDownFinalDriveAxle1_4
            // 
            this.numericUpDownFinalDriveAxle1_4.DecimalPlaces = 3;
            this.numericUpDownFinalDriveAxle1_4.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownFinalDriveAxle1_4, "numericUpDownFinalDriveAxle1_4");
            this.numericUpDownFinalDriveAxle1_4.Name = "numericUpDownFinalDriveAxle1_4";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // numericUpDownTransaxelGearRatio1
            // 
            this.numericUpDownTransaxelGearRatio1.DecimalPlaces = 3;
            this.numericUpDownTransaxelGearRatio1.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.numericUpDownTransaxelGearRatio1, "numericUpDownTransaxelGearRatio1");
            this.numericUpDownTransaxelGearRatio1.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownTransaxelGearRatio1.Name = "numericUpDownTransaxelGearRatio1";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label36);
            this.groupBox2.Controls.Add(this.label17);
            this.groupBox2.Controls.Add(this.label40);
            this.groupBox2.Controls.Add(this.comboBoxTransmissionType);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio8);
            this.groupBox2.Controls.Add(this.label35);
            this.groupBox2.Controls.Add(this.label33);
            this.groupBox2.Controls.Add(this.numericUpDownGearCount);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio7);
            this.groupBox2.Controls.Add(this.label44);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio1);
            this.groupBox2.Controls.Add(this.label32);
            this.groupBox2.Controls.Add(this.label27);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio6);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio2);
            this.groupBox2.Controls.Add(this.label28);
            this.groupBox2.Controls.Add(this.label31);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio3);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio5);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.numericUpDownTransaxelGearRatio4);
            this.groupBox2.Controls.Add(this.label30);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.numericUpDownFinalDriveAxle1_4);
            this.groupBox3.Controls.Add(this.label43);
            this.groupBox3.Controls.Add(this.label48);
            this.groupBox3.Controls.Add(this.numericUpDownTransferRatio);
            this.groupBox3.Controls.Add(this.numericUpDownRearDifRatio);
            this.groupBox3.Controls.Add(this.numericUpDownFinalDriveAxle5_6);
            this.groupBox3.Controls.Add(this.label47);
            this.groupBox3.Controls.Add(this.label18);
            this.groupBox3.Controls.Add(this.label46);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.ButtonAddClick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.ButtonCancelClick);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this._rearTyreSelectionTextBox);
            this.groupBox4.Controls.Add(this._frontTyreSelectionTextBox);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // _rearTyreSelectionTextBox
            // 
            this._rearTyreSelectionTextBox.ErrorProvider = null;
            resources.ApplyResources(this._rearTyreSelectionTextBox, "_rearTyreSelectionTextBox");
            this._rearTyreSelectionTextBox.Name = "_rearTyreSelectionTextBox";
            this._rearTyreSelectionTextBox.Tyre = null;
            // 
            // _frontTyreSelectionTextBox
            // 
            this._frontTyreSelectionTextBox.ErrorProvider = null;
            resources.ApplyResources(this._frontTyreSelectionTextBox, "_frontTyreSelectionTextBox");
            this._frontTyreSelectionTextBox.Name = "_frontTyreSelectionTextBox";
            this._frontTyreSelectionTextBox.Tyre = null;
            // 
            // CarMakeAndModelPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CarMakeAndModelPanel";
            ((ISupportInitialize)(this.numericUpDownNumberOfCyclinders)).EndInit();
            ((ISupportInitialize)(this.numericUpDownYear)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownRearDifRatio)).EndInit();
            ((ISupportInitialize)(this.numericUpDownFinalDriveAxle5_6)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio8)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransferRatio)).EndInit();
            ((ISupportInitialize)(this.numericUpDownGearCount)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio7)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio6)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio5)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio4)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio3)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio2)).EndInit();
            ((ISupportInitialize)(this.numericUpDownFinalDriveAxle1_4)).EndInit();
            ((ISupportInitialize)(this.numericUpDownTransaxelGearRatio1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
