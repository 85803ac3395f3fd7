namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    partial class BasicDatabasePopup
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicDatabasePopup));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.groupBoxCarTransmission = new MelnoZa.Common.Controls.GroupBoxDoubleBuffered(this.components);
            this.RatioLabel = new System.Windows.Forms.Label();
            this.GearLabel = new System.Windows.Forms.Label();
            this.gearRatioEditor = new GearRatioEditor();
            this.lblRearDiffRatio = new System.Windows.Forms.Label();
            this.RearDifRatio = new System.Windows.Forms.NumericUpDown();
            this.TransferRatio = new System.Windows.Forms.NumericUpDown();
            this.lblTransferRatio = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.numericUpDownFinalDriveAxle5_6 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownGearCount = new System.Windows.Forms.NumericUpDown();
            this.label36 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.comboBoxTransmissionType = new System.Windows.Forms.ComboBox();
            this.numericUpDownFinalDriveAxle1_4 = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBoxCarPullyDiameters = new MelnoZa.Common.Controls.GroupBoxDoubleBuffered(this.components);
            this.customPulleyShortNameTextBox3 = new System.Windows.Forms.TextBox();
            this.customPulleyShortNameTextBox2 = new System.Windows.Forms.TextBox();
            this.customPulleyShortNameTextBox1 = new System.Windows.Forms.TextBox();
            this.customPulleyNameTextBox3 = new System.Windows.Forms.TextBox();
            this.customPulleyNameTextBox2 = new System.Windows.Forms.TextBox();
            this.customPulleyNameTextBox1 = new System.Windows.Forms.TextBox();
            this.customPulleyUpDown3 = new System.Windows.Forms.NumericUpDown();
            this.customPulleyUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.customPulleyUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.customPulleyLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownACCompressorPully = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.numericUpDownPowerSteeringPump = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.numericUpDownAlternatorPully = new System.Windows.Forms.NumericUpDown();
            this.pulleyMeasurementTypeComboBox = new System.Windows.Forms.ComboBox();
            this.label24 = new System.Windows.Forms.Label();
            this.numericUpDownWaterPumpPully = new System.Windows.Forms.NumericUpDown();
            this.label23 = new System.Windows.Forms.Label();
            this.numericUpDownCrankshaftPully = new System.Windows.Forms.NumericUpDown();
            this.label22 = new System.Windows.Forms.Label();
            this.pulleyMeasurementTypeLabel = new System.Windows.Forms.Label();
            this.btnClearAll = new System.Windows.Forms.Button();
            this.groupBoxCarTransmission.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RearDifRatio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TransferRatio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle5_6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle1_4)).BeginInit();
            this.groupBoxCarPullyDiameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.customPulleyUpDown3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customPulleyUpDown2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customPulleyUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownACCompressorPully)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPowerSteeringPump)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAlternatorPully)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWaterPumpPully)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCrankshaftPully)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // groupBoxCarTransmission
            // 
            resources.ApplyResources(this.groupBoxCarTransmission, "groupBoxCarTransmission");
            this.groupBoxCarTransmission.Controls.Add(this.RatioLabel);
            this.groupBoxCarTransmission.Controls.Add(this.GearLabel);
            this.groupBoxCarTransmission.Controls.Add(this.gearRatioEditor);
            this.groupBoxCarTransmission.Controls.Add(this.lblRearDiffRatio);
            this.groupBoxCarTransmission.Controls.Add(this.RearDifRatio);
            this.groupBoxCarTransmission.Controls.Add(this.TransferRatio);
            this.groupBoxCarTransmission.Controls.Add(this.lblTransferRatio);
            this.groupBoxCarTransmission.Controls.Add(this.label47);
            this.groupBoxCarTransmission.Controls.Add(this.label46);
            this.groupBoxCarTransmission.Controls.Add(this.numericUpDownFinalDriveAxle5_6);
            this.groupBoxCarTransmission.Controls.Add(this.numericUpDownGearCount);
            this.groupBoxCarTransmission.Controls.Add(this.label36);
            this.groupBoxCarTransmission.Controls.Add(this.label35);
            this.groupBoxCarTransmission.Controls.Add(this.comboBoxTransmissionType);
            this.groupBoxCarTransmission.Controls.Add(this.numericUpDownFinalDriveAxle1_4);
            this.groupBoxCarTransmission.Controls.Add(this.label18);
            this.groupBoxCarTransmission.Name = "groupBoxCarTransmission";
            this.groupBoxCarTransmission.TabStop = false;
            // 
            // RatioLabel
            // 
            resources.ApplyResources(this.RatioLabel, "RatioLabel");
            this.RatioLabel.Name = "RatioLabel";
            // 
            // GearLabel
            // 
            resources.ApplyResources(this.GearLabel, "GearLabel");
            this.GearLabel.Name = "GearLabel";
            // 
            // gearRatioEditor
            // 
            resources.ApplyResources(this.gearRatioEditor, "gearRatioEditor");
            this.gearRatioEditor.GapBelowHeadings = 9;
            this.gearRatioEditor.GearRatioDecimalPlaces = 3;
            this.gearRatioEditor.GearRatioIncrement = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.GearRatios.Add(new decimal(new int[] {
            0,
            0,
            0,
            0}));
            this.gearRatioEditor.HeadingsVisible = false;
            this.gearRatioEditor.MaximumGearRatioValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.gearRatioEditor.MinimumGearRatioValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.gearRatioEditor.Name = "gearRatioEditor";
            this.gearRatioEditor.NumberingDirection = NumberingDirection.Down;
            this.gearRatioEditor.ShowHeadingsOnlyOnFirstColumn = true;
            this.gearRatioEditor.VerticalGapBetweenGears = 6;
            // 
            // lblRearDiffRatio
            // 
            resources.ApplyResources(this.lblRearDiffRatio, "lblRearDiffRatio");
            this.lblRearDiffRatio.Name = "lblRearDiffRatio";
            // 
            // RearDifRatio
            // 
            resources.ApplyResources(this.RearDifRatio, "RearDifRatio");
            this.RearDifRatio.DecimalPlaces = 2;
            this.RearDifRatio.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.RearDifRatio.Name = "RearDifRatio";
            // 
            // TransferRatio
            // 
            resources.ApplyResources(this.TransferRatio, "TransferRatio");
            this.TransferRatio.DecimalPlaces = 2;
            this.TransferRatio.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.TransferRatio.Name = "TransferRatio";
            // 
            // lblTransferRatio
            // 
            resources.ApplyResources(this.lblTransferRatio, "lblTransferRatio");
            this.lblTransferRatio.Name = "lblTransferRatio";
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
            resources.ApplyResources(this.numericUpDownFinalDriveAxle5_6, "numericUpDownFinalDriveAxle5_6");
            this.numericUpDownFinalDriveAxle5_6.DecimalPlaces = 2;
            this.numericUpDownFinalDriveAxle5_6.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownFinalDriveAxle5_6.Name = "numericUpDownFinalDriveAxle5_6";
            // 
            // numericUpDownGearCount
            // 
            resources.ApplyResources(this.numericUpDownGearCount, "numericUpDownGearCount");
            this.numericUpDownGearCount.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericUpDownGearCount.Name = "numericUpDownGearCount";
            this.numericUpDownGearCount.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownGearCount.ValueChanged += new System.EventHandler(this.numericUpDownGearCount_ValueChanged);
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
            resources.ApplyResources(this.comboBoxTransmissionType, "comboBoxTransmissionType");
            this.comboBoxTransmissionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTransmissionType.FormattingEnabled = true;
            this.comboBoxTransmissionType.Items.AddRange(new object[] {
            resources.GetString("comboBoxTransmissionType.Items"),
            resources.GetString("comboBoxTransmissionType.Items1"),
            resources.GetString("comboBoxTransmissionType.Items2"),
            resources.GetString("comboBoxTransmissionType.Items3")});
            this.comboBoxTransmissionType.Name = "comboBoxTransmissionType";
            this.comboBoxTransmissionType.SelectedIndexChanged += new System.EventHandler(this.transmissionTypeComboBox_SelectedIndexChanged);
            // 
            // numericUpDownFinalDriveAxle1_4
            // 
            resources.ApplyResources(this.numericUpDownFinalDriveAxle1_4, "numericUpDownFinalDriveAxle1_4");
            this.numericUpDownFinalDriveAxle1_4.DecimalPlaces = 2;
            this.numericUpDownFinalDriveAxle1_4.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownFinalDriveAxle1_4.Name = "numericUpDownFinalDriveAxle1_4";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // groupBoxCarPullyDiameters
            // 
            resources.ApplyResources(this.groupBoxCarPullyDiameters, "groupBoxCarPullyDiameters");
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyShortNameTextBox3);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyShortNameTextBox2);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyShortNameTextBox1);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyNameTextBox3);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyNameTextBox2);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyNameTextBox1);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyUpDown3);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyUpDown2);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyUpDown1);
            this.groupBoxCarPullyDiameters.Controls.Add(this.customPulleyLabel);
            this.groupBoxCarPullyDiameters.Controls.Add(this.label1);
            this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownACCompressorPully);
            this.groupBoxCarPullyDiameters.Controls.Add(this.label26);
            this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownPowerSteeringPump);
            this.groupBoxCarPullyDiameters.Controls.Add(this.label25);
            this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownAlternatorPully);
            this.groupBoxCarPullyDiameters.Controls.Add(this.pulleyMeasurementTypeComboBox);
            this.groupBoxCarPullyDiameters.Controls.Add(this.label24);
            this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownWaterPumpPully);
            this.groupBoxCarPullyDiameters.Controls.Add(this.label23);
            this.groupBoxCarPullyDiameters.Controls.Add(this.numericUpDownCrankshaftPully);
            this.groupBoxCarPullyDiameters.Controls.Add(this.label22);
            this.groupBoxCarPullyDiameters.Controls.Add(this.pulleyMeasurementTypeLabel);
            this.groupBoxCarPullyDiameters.Name = "groupBoxCarPullyDiameters";
            this.groupBoxCarPullyDiameters.TabStop = false;
            // 
            // customPulleyShortNameTextBox3
            // 
            resources.ApplyResources(this.customPulleyShortNameTextBox3, "customPulleyShortNameTextBox3");
            this.customPulleyShortNameTextBox3.Name = "customPulleyShortNameTextBox3";
            // 
            // customPulleyShortNameTextBox2
            // 
            resources.ApplyResources(this.customPulleyShortNameTextBox2, "customPulleyShortNameTextBox2");
            this.customPulleyShortNameTextBox2.Name = "customPulleyShortNameTextBox2";
            // 
            // customPulleyShortNameTextBox1
            // 
            resources.ApplyResources(this.customPulleyShortNameTextBox1, "customPulleyShortNameTextBox1");
            this.customPulleyShortNameTextBox1.Name = "customPulleyShortNameTextBox1";
            // 
            // customPulleyNameTextBox3
            // 
            resources.ApplyResources(this.customPulleyNameTextBox3, "customPulleyNameTextBox3");
            this.customPulleyNameTextBox3.Name = "customPulleyNameTextBox3";
            this.customPulleyNameTextBox3.TextChanged += new System.EventHandler(this.customPulleyNameTextBox_TextChanged);
            // 
            // customPulleyNameTextBox2
            // 
            resources.ApplyResources(this.customPulleyNameTextBox2, "customPulleyNameTextBox2");
            this.customPulleyNameTextBox2.Name = "customPulleyNameTextBox2";
            this.customPulleyNameTextBox2.TextChanged += new System.EventHandler(this.customPulleyNameTextBox_TextChanged);
            // 
            // customPulleyNameTextBox1
            // 
            resources.ApplyResources(this.customPulleyNameTextBox1, "customPulleyNameTextBox1");
            this.customPulleyNameTextBox1.Name = "customPulleyNameTextBox1";
            this.customPulleyNameTextBox1.TextChanged += new System.EventHandler(this.customPulleyNameTextBox_TextChanged);
            // 
            // customPulleyUpDown3
            // 
            resources.ApplyResources(this.customPulleyUpDown3, "customPulleyUpDown3");
            this.customPulleyUpDown3.DecimalPlaces = 2;
            this.customPulleyUpDown3.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.customPulleyUpDown3.Maximum = new decimal(new int[] {
            2000000,
            0,
            0,
            0});
            this.customPulleyUpDown3.Name = "customPulleyUpDown3";
            // 
            // customPulleyUpDown2
            // 
            resources.ApplyResources(this.customPulleyUpDown2, "customPulleyUpDown2");
            this.customPulleyUpDown2.DecimalPlaces = 2;
            this.customPulleyUpDown2.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.customPulleyUpDown2.Maximum = new decimal(new int[] {
            2000000,
            0,
            0,
            0});
            this.customPulleyUpDown2.Name = "customPulleyUpDown2";
            // 
            // customPulleyUpDown1
            // 
            resources.ApplyResources(this.customPulleyUpDown1, "customPulleyUpDown1");
            this.customPulleyUpDown1.DecimalPlaces = 2;
            this.customPulleyUpDown1.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.customPulleyUpDown1.Maximum = new decimal(new int[] {
            2000000,
            0,
            0,
            0});
            this.customPulleyUpDown1.Name = "customPulleyUpDown1";
            // 
            // customPulleyLabel
            // 
            resources.ApplyResources(this.customPulleyLabel, "customPulleyLabel");
            this.customPulleyLabel.Name = "customPulleyLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // numericUpDownACCompressorPully
            // 
            resources.ApplyResources(this.numericUpDownACCompressorPully, "numericUpDownACCompressorPully");
            this.numericUpDownACCompressorPully.DecimalPlaces = 2;
            this.numericUpDownACCompressorPully.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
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
            resources.ApplyResources(this.numericUpDownPowerSteeringPump, "numericUpDownPowerSteeringPump");
            this.numericUpDownPowerSteeringPump.DecimalPlaces = 2;
            this.numericUpDownPowerSteeringPump.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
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
            resources.ApplyResources(this.numericUpDownAlternatorPully, "numericUpDownAlternatorPully");
            this.numericUpDownAlternatorPully.DecimalPlaces = 2;
            this.numericUpDownAlternatorPully.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownAlternatorPully.Maximum = new decimal(new int[] {
            2000000,
            0,
            0,
            0});
            this.numericUpDownAlternatorPully.Name = "numericUpDownAlternatorPully";
            // 
            // pulleyMeasurementTypeComboBox
            // 
            resources.ApplyResources(this.pulleyMeasurementTypeComboBox, "pulleyMeasurementTypeComboBox");
            this.pulleyMeasurementTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pulleyMeasurementTypeComboBox.FormattingEnabled = true;
            this.pulleyMeasurementTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("pulleyMeasurementTypeComboBox.Items"),
            resources.GetString("pulleyMeasurementTypeComboBox.Items1")});
            this.pulleyMeasurementTypeComboBox.Name = "pulleyMeasurementTypeComboBox";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // numericUpDownWaterPumpPully
            // 
            resources.ApplyResources(this.numericUpDownWaterPumpPully, "numericUpDownWaterPumpPully");
            this.numericUpDownWaterPumpPully.DecimalPlaces = 2;
            this.numericUpDownWaterPumpPully.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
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
            resources.ApplyResources(this.numericUpDownCrankshaftPully, "numericUpDownCrankshaftPully");
            this.numericUpDownCrankshaftPully.DecimalPlaces = 2;
            this.numericUpDownCrankshaftPully.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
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
            // pulleyMeasurementTypeLabel
            // 
            resources.ApplyResources(this.pulleyMeasurementTypeLabel, "pulleyMeasurementTypeLabel");
            this.pulleyMeasurementTypeLabel.Name = "pulleyMeasurementTypeLabel";
            // 
            // btnClearAll
            // 
            resources.ApplyResources(this.btnClearAll, "btnClearAll");
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.UseVisualStyleBackColor = true;
            this.btnClearAll.Click += new System.EventHandler(this.btnClearAll_Click);
            // 
            // BasicDatabasePopup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClearAll);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBoxCarTransmission);
            this.Controls.Add(this.groupBoxCarPullyDiameters);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BasicDatabasePopup";
            this.groupBoxCarTransmission.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.RearDifRatio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TransferRatio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle5_6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFinalDriveAxle1_4)).EndInit();
            this.groupBoxCarPullyDiameters.ResumeLayout(false);
            this.groupBoxCarPullyDiameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.customPulleyUpDown3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customPulleyUpDown2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customPulleyUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownACCompressorPully)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPowerSteeringPump)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAlternatorPully)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWaterPumpPully)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCrankshaftPully)).EndInit();
            this.ResumeLayout(false);
        }

        private MelnoZa.Common.Controls.GroupBoxDoubleBuffered groupBoxCarPullyDiameters;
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
        private MelnoZa.Common.Controls.GroupBoxDoubleBuffered groupBoxCarTransmission;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.NumericUpDown numericUpDownFinalDriveAxle5_6;
        private System.Windows.Forms.NumericUpDown numericUpDownGearCount;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.ComboBox comboBoxTransmissionType;
        private System.Windows.Forms.NumericUpDown numericUpDownFinalDriveAxle1_4;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblRearDiffRatio;
        private System.Windows.Forms.NumericUpDown RearDifRatio;
        private System.Windows.Forms.NumericUpDown TransferRatio;
        private System.Windows.Forms.Label lblTransferRatio;
        private GearRatioEditor gearRatioEditor;
        private System.Windows.Forms.Label RatioLabel;
        private System.Windows.Forms.Label GearLabel;
        private System.Windows.Forms.TextBox customPulleyShortNameTextBox3;
        private System.Windows.Forms.TextBox customPulleyShortNameTextBox2;
        private System.Windows.Forms.TextBox customPulleyShortNameTextBox1;
        private System.Windows.Forms.TextBox customPulleyNameTextBox3;
        private System.Windows.Forms.TextBox customPulleyNameTextBox2;
        private System.Windows.Forms.TextBox customPulleyNameTextBox1;
        private System.Windows.Forms.NumericUpDown customPulleyUpDown3;
        private System.Windows.Forms.NumericUpDown customPulleyUpDown2;
        private System.Windows.Forms.NumericUpDown customPulleyUpDown1;
        private System.Windows.Forms.Label customPulleyLabel;
        private System.Windows.Forms.Button btnClearAll;
        private System.Windows.Forms.Label pulleyMeasurementTypeLabel;
        private System.Windows.Forms.ComboBox pulleyMeasurementTypeComboBox;
    }
}
