/*
 * A settings panel that edits a shared CompressionTestArguments object. Each control's change
 * handler writes its value straight into the arguments, and UpdateValuesToScreen copies the
 * arguments back into the controls. Engine capacity and cylinder capacity are kept in step through
 * the cylinder count: changing either recalculates the other. Both ValueChanged handlers are
 * detached during that recalculation so the two updates do not keep triggering each other. The
 * pressure-sensor checkbox enables or disables all the value inputs together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MelnoZa.Common;
using MelnoZa.Common.Controls;

using CylinderCompression.Analyser;

namespace CylinderCompression.CompensationSettings
{
    public class CompensationValuesUI : UserControl
    {
        #region Constructors

        /// <summary>
        /// The arguments object is a reference type held by reference, so edits here show up for
        /// every other holder of it. The litre display units replace those assigned in
        /// InitializeComponent.
        /// </summary>
        public CompensationValuesUI(CompressionTestArguments compressionArguments)
        {
            _compressionTestArguments = compressionArguments;
            InitializeComponent();
            InitializeLabels();  // For easy internationilisation
            this.numericalUpDownCylinderCapacity.DisplayUnit = new UnitLiters();
            this.unitNumericalUpDownSensorVolume.DisplayUnit = new UnitLiters();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Write-only. Setting the count also recalculates cylinder capacity from the current
        /// engine capacity.
        /// </summary>
        public int NumberOfCylinders
        {
            set
            {
                _compressionTestArguments.CylinderCount = value;
                CalculateCylinderDisplacement();
            }
        }

        /// <summary>
        /// When a value differs, setting it raises the control's change handler. That handler
        /// writes the value back to the arguments and, for cylinder capacity, also recalculates
        /// engine capacity.
        /// </summary>
        public void UpdateValuesToScreen()
        {
            checkBoxUsePressureSensor.Checked = _compressionTestArguments.UsePressureSensor;
            checkBoxCompensateValue.Checked = _compressionTestArguments.CompensateForSensor;
            this.numericalUpDownCylinderCapacity.Value = Convert.ToDecimal(_compressionTestArguments.CylinderDisplacement);
            this.numericUpDownCompressionRatio.Value = Convert.ToDecimal(_compressionTestArguments.CompressionRatio);
            this.unitNumericalUpDownSensorVolume.Value = Convert.ToDecimal(_compressionTestArguments.SensorVolume);
        }

        #endregion

        #region Private Methods

        private void InitializeLabels()
        {
            // Internationilization
            this.label2.Text = Properties.Resources.CaptionCompensate;
            this.label3.Text = Properties.Resources.CaptionCylinderVolume;
            this.label4.Text = Properties.Resources.CaptionCompressionRatio;
            this.label5.Text = Properties.Resources.CaptionSensorVolume;
        }

        private void CalculateCylinderDisplacement()
        {
            // Engine capacity is divided by the cylinder count, then by 1000 for the cylinder
            // control: 1600 over 4 cylinders gives 400, shown as 0.4. A count of 0 yields
            // infinity, which Convert.ToDecimal rejects with an OverflowException.
            double unroundedVal = Convert.ToDouble(this.numericalUpDownEngineCapacity.Value) / _compressionTestArguments.CylinderCount;
            this.numericalUpDownCylinderCapacity.Value = Convert.ToDecimal(unroundedVal / 1000);
        }

        private void CalculateEngineDisplacement()
        {
            // This is the inverse: 0.4 * 4 * 1000 = 1600. Results outside 1 to just under 16000
            // are not applied, so the control's own range check is not triggered.
            double unroundedVal = Convert.ToDouble(this.numericalUpDownCylinderCapacity.Value) * _compressionTestArguments.CylinderCount * 1000;
            
            if (unroundedVal >= (double)this.numericalUpDownEngineCapacity.Minimum && unroundedVal < (double)this.numericalUpDownEngineCapacity.Maximum)
            {
                this.numericalUpDownEngineCapacity.Value = Convert.ToDecimal(unroundedVal);
            }
        }

        private void numericalUpDownCompresionRatio_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown ctrl = sender as NumericUpDown;
            _compressionTestArguments.CompressionRatio = Convert.ToDouble(ctrl.Value);
        }

        private void checkBoxCompensateValues_CheckedChanged(object sender, EventArgs e)
        {
            var ctrl = sender as CheckBox;
            Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Compensate Values " + (ctrl.Checked ? "Enabled" : "Disabled"), true);
            _compressionTestArguments.CompensateForSensor = ctrl.Checked;
        }

        private void checkBoxUsePressureSensor_CheckedChanged(object sender, EventArgs e)
        {
            var ctrl = sender as CheckBox;
            Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Pressure Sensor " + (ctrl.Checked ? "Enabled" : "Disabled"), true);
            // The arguments and each input's Enabled state both follow this checkbox, so the
            // values can only be edited while the pressure sensor is in use.
            _compressionTestArguments.UsePressureSensor = checkBoxUsePressureSensor.Checked;
            checkBoxCompensateValue.Enabled = checkBoxUsePressureSensor.Checked;
            numericalUpDownCylinderCapacity.Enabled = checkBoxUsePressureSensor.Checked;
            numericUpDownCompressionRatio.Enabled = checkBoxUsePressureSensor.Checked;
            unitNumericalUpDownSensorVolume.Enabled = checkBoxUsePressureSensor.Checked;
            numericalUpDownEngineCapacity.Enabled = checkBoxUsePressureSensor.Checked;
        }

        private void numericalUpDownCylinderCapacity_ValueChanged(object sender, EventArgs e)
        {
            // Handlers are detached first. Otherwise setting engine capacity below would re-enter
            // its handler, which sets this control again.
            UnDockToMyCapacityCylinder();

            CalculateEngineDisplacement();

            // Only cylinder displacement reaches the arguments; this class keeps engine capacity
            // only in its control.
            UpdateCylinderDisplacement();

            DockToMyCapacityCylinder();
        }

        private void numericalUpDownEngineCapacity_ValueChanged(object sender, EventArgs e)
        {
            UnDockToMyCapacityCylinder();

            // This is the reverse path: engine capacity drives cylinder capacity, and the new
            // cylinder value is then stored.
            CalculateCylinderDisplacement();
            
            UpdateCylinderDisplacement();
           
            DockToMyCapacityCylinder();
        }

        private void UpdateCylinderDisplacement()
        {
            _compressionTestArguments.CylinderDisplacement = Convert.ToDouble(this.numericalUpDownCylinderCapacity.Value);
        }

        private void UnDockToMyCapacityCylinder()
        {
            // Must stay paired with DockToMyCapacityCylinder, or the handlers end up attached
            // twice or not at all.
            this.numericalUpDownEngineCapacity.ValueChanged -= new EventHandler(this.numericalUpDownEngineCapacity_ValueChanged);
            this.numericalUpDownCylinderCapacity.ValueChanged -= new EventHandler(numericalUpDownCylinderCapacity_ValueChanged);
        }

        private void DockToMyCapacityCylinder()
        {
            this.numericalUpDownEngineCapacity.ValueChanged += new EventHandler(this.numericalUpDownEngineCapacity_ValueChanged);
            this.numericalUpDownCylinderCapacity.ValueChanged += new EventHandler(numericalUpDownCylinderCapacity_ValueChanged);
        }

        private void unitNumericalUpDownSensorVolume_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown ctrl = sender as NumericUpDown;
            _compressionTestArguments.SensorVolume = Convert.ToDouble(ctrl.Value);
        }

        #endregion

        #region Private Fields

        private System.ComponentModel.IContainer components = null;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private CheckBox checkBoxCompensateValue;
        private CheckBox checkBoxUsePressureSensor;
        private Label label6;
        private UnitNumericalUpDown numericalUpDownCylinderCapacity;
        private NumericalUpDownAutomotiveUnit numericalUpDownEngineCapacity;
        private Label label8;
        private UnitNumericalUpDown unitNumericalUpDownSensorVolume;
        private NumericalUpDownCRatioUnit numericUpDownCompressionRatio;
        private readonly CompressionTestArguments _compressionTestArguments;

        #endregion

        #region Overrides

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Velbebex.Automotive.DSP.UnitRate unitRate1 = new Velbebex.Automotive.DSP.UnitRate();
            Velbebex.Automotive.DSP.UnitRate unitRate2 = new Velbebex.Automotive.DSP.UnitRate();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxCompensateValue = new System.Windows.Forms.CheckBox();
            this.numericUpDownCompressionRatio = new MelnoZa.Common.Controls.NumericalUpDownCRatioUnit();
            this.checkBoxUsePressureSensor = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.numericalUpDownCylinderCapacity = new MelnoZa.Common.Controls.UnitNumericalUpDown();
            this.numericalUpDownEngineCapacity = new MelnoZa.Common.Controls.NumericalUpDownAutomotiveUnit();
            this.label8 = new System.Windows.Forms.Label();
            this.unitNumericalUpDownSensorVolume = new MelnoZa.Common.Controls.UnitNumericalUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCompressionRatio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericalUpDownCylinderCapacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericalUpDownEngineCapacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.unitNumericalUpDownSensorVolume)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "label2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "label3";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 60);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "label4";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 84);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "label5";
            // 
            // checkBoxCompensateValue
            // 
            this.checkBoxCompensateValue.AutoSize = true;
            this.checkBoxCompensateValue.Enabled = false;
            this.checkBoxCompensateValue.Location = new System.Drawing.Point(165, 12);
            this.checkBoxCompensateValue.Name = "checkBoxCompensateValue";
            this.checkBoxCompensateValue.Size = new System.Drawing.Size(15, 14);
            this.checkBoxCompensateValue.TabIndex = 9;
            this.checkBoxCompensateValue.UseVisualStyleBackColor = true;
            this.checkBoxCompensateValue.CheckedChanged += new System.EventHandler(this.checkBoxCompensateValues_CheckedChanged);
            // 
            // numericUpDownCompressionRatio
            // 
            this.numericUpDownCompressionRatio.DecimalPlaces = 1;
            this.numericUpDownCompressionRatio.Enabled = false;
            this.numericUpDownCompressionRatio.Location = new System.Drawing.Point(165, 58);
            this.numericUpDownCompressionRatio.Name = "numericUpDownCompressionRatio";
            this.numericUpDownCompressionRatio.Size = new System.Drawing.Size(120, 20);
            this.numericUpDownCompressionRatio.TabIndex = 10;
            this.numericUpDownCompressionRatio.ValueChanged += new System.EventHandler(this.numericalUpDownCompresionRatio_ValueChanged);
            // 
            // checkBoxUsePressureSensor
            // 
            this.checkBoxUsePressureSensor.AutoSize = true;
            this.checkBoxUsePressureSensor.Location = new System.Drawing.Point(165, 132);
            this.checkBoxUsePressureSensor.Name = "checkBoxUsePresureSensor";
            this.checkBoxUsePressureSensor.Size = new System.Drawing.Size(15, 14);
            this.checkBoxUsePressureSensor.TabIndex = 13;
            this.checkBoxUsePressureSensor.UseVisualStyleBackColor = true;
            this.checkBoxUsePressureSensor.CheckedChanged += new System.EventHandler(this.checkBoxUsePressureSensor_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 132);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(106, 13);
            this.label6.TabIndex = 14;
            this.label6.Text = MelnoZa.Common.Properties.Resources.CompensationValuesUI_InitializeComponent_Use_Pressure_Sensor;
            // 
            // numericalUpDownCylinderCapacity
            // 
            this.numericalUpDownCylinderCapacity.DecimalPlaces = 4;
            unitRate1.Value = 0D;
            this.numericalUpDownCylinderCapacity.DisplayUnit = unitRate1;
            this.numericalUpDownCylinderCapacity.Enabled = false;
            this.numericalUpDownCylinderCapacity.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericalUpDownCylinderCapacity.Location = new System.Drawing.Point(165, 34);
            this.numericalUpDownCylinderCapacity.Name = "numericalUpDownCylinderCapacity";
            this.numericalUpDownCylinderCapacity.Size = new System.Drawing.Size(120, 20);
            this.numericalUpDownCylinderCapacity.TabIndex = 15;
            this.numericalUpDownCylinderCapacity.ValueChanged += new System.EventHandler(this.numericalUpDownCylinderCapacity_ValueChanged);
            // 
            // numericalUpDownEngineCapacity
            // 
            this.numericalUpDownEngineCapacity.Enabled = false;
            this.numericalUpDownEngineCapacity.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericalUpDownEngineCapacity.Location = new System.Drawing.Point(165, 106);
            this.numericalUpDownEngineCapacity.Maximum = new decimal(new int[] {
            16000,
            0,
            0,
            0});
            this.numericalUpDownEngineCapacity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericalUpDownEngineCapacity.Name = "numericalUpDownEngineCapacity";
            this.numericalUpDownEngineCapacity.Size = new System.Drawing.Size(120, 20);
            this.numericalUpDownEngineCapacity.TabIndex = 16;
            this.numericalUpDownEngineCapacity.Value = new decimal(new int[] {
            1600,
            0,
            0,
            0});
            this.numericalUpDownEngineCapacity.ValueChanged += new System.EventHandler(this.numericalUpDownEngineCapacity_ValueChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 108);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(84, 13);
            this.label8.TabIndex = 18;
            this.label8.Text = MelnoZa.Common.Properties.Resources.CompensationValuesUI_InitializeComponent_Engine_Capacity;
            // 
            // unitNumericalUpDownSensorVolume
            // 
            this.unitNumericalUpDownSensorVolume.DecimalPlaces = 4;
            unitRate2.Value = 0D;
            this.unitNumericalUpDownSensorVolume.DisplayUnit = unitRate2;
            this.unitNumericalUpDownSensorVolume.Enabled = false;
            this.unitNumericalUpDownSensorVolume.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.unitNumericalUpDownSensorVolume.Location = new System.Drawing.Point(165, 82);
            this.unitNumericalUpDownSensorVolume.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.unitNumericalUpDownSensorVolume.Name = "unitNumericalUpDownSensorVolume";
            this.unitNumericalUpDownSensorVolume.Size = new System.Drawing.Size(120, 20);
            this.unitNumericalUpDownSensorVolume.TabIndex = 19;
            this.unitNumericalUpDownSensorVolume.ValueChanged += new System.EventHandler(this.unitNumericalUpDownSensorVolume_ValueChanged);
            // 
            // CompensationValuesUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.unitNumericalUpDownSensorVolume);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.numericalUpDownEngineCapacity);
            this.Controls.Add(this.numericalUpDownCylinderCapacity);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.checkBoxUsePressureSensor);
            this.Controls.Add(this.numericUpDownCompressionRatio);
            this.Controls.Add(this.checkBoxCompensateValue);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Name = "CompensationValuesUI";
            this.Size = new System.Drawing.Size(302, 159);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCompressionRatio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericalUpDownCylinderCapacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericalUpDownEngineCapacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.unitNumericalUpDownSensorVolume)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
