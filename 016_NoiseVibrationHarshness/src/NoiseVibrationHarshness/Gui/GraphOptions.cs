/*
 * Edits a shared AdvancedOptions object through a panel of controls: each control's change handler
 * writes its value straight back into the options object stored by SetAdvancedOptions, so there is
 * no separate apply step. SetAdvancedOptions must run before ResetFilterValues or any user edit,
 * because the handlers and UpdateMenus both dereference the stored options and settings.
 * ResetFilterValues copies values into the controls, clamped to the control ranges. UpdateMenus
 * then shows at most one of two red labels when the chosen maximum frequency exceeds the limit set
 * by a loaded file or by the sensor hardware.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Controls;
using BrivaVik.Units;

#endregion

namespace NoiseVibrationHarshness.Gui
{
    public class GraphOptions : UserControl
    {
        /// <summary>
        /// Options object being edited in place; set only by SetAdvancedOptions and changed by
        /// every change handler.
        /// </summary>
        private AdvancedOptions advancedOptions;
        /// <summary>
        /// Supplies the file frequency limit and the sensor response that UpdateMenus compares
        /// against.
        /// </summary>
        private IVibrationSettings vibrationSettings;
        private VibrationAnalyser vibrationAnalyser;

        public VibrationAnalyser VibrationAnalyser
        {
            get { return vibrationAnalyser; }
            set { vibrationAnalyser = value; }
        }

        /// <summary>
        /// Maps each SPLWeighting value to a resource string; the combo box shows the strings and
        /// FindKey turns the selection back into the enum value.
        /// </summary>
        private readonly EnumToResourceString _splWeightings =
            EnumToResourceString.AutoGenerate(Properties.Resources.Manager, typeof(SPLWeighting));

        private readonly EnumToResourceString _accelerationUnitTypes =
            EnumToResourceString.AutoGenerate(Properties.Resources.Manager, typeof(AccelerationUnitType));

        public GraphOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores both references and refreshes the warning labels but does not fill the controls;
        /// ResetFilterValues does that.
        /// </summary>
        public void SetAdvancedOptions(IVibrationSettings settings)
        {
            advancedOptions = settings.AdvancedOptions;
            vibrationSettings = settings;
            UpdateMenus();
        }

        /// <summary>
        /// Filling the controls fires their change handlers, which write into the object stored by
        /// SetAdvancedOptions, not into this argument, so that object must already be set.
        /// </summary>
        public void ResetFilterValues(AdvancedOptions advancedOptions)
        {
            PopulateFormFromAdvancedOptions(advancedOptions);
            UpdateMenus();
        }

        /// <summary>
        /// Lists every unit by symbol and selects the current one by matching the symbol string, so
        /// OnMouseAtFrequency can rebuild the unit from the selected text.
        /// </summary>
        private void SetFrequencyUnitsList(AdvancedOptions advancedOptions)
        {
            comboBoxFrequencyUnits.Items.Clear();

            foreach (var fu in FrequencyUnitFactory.GetUnits())
            {
                comboBoxFrequencyUnits.Items.Add(fu.Symbol);
            }

            comboBoxFrequencyUnits.SelectedItem = advancedOptions.MaxFrequencyOfInterest.Units.Symbol;
        }

        private void SetAudioWeightingsList(AdvancedOptions advancedOptions)
        {
            _comboBoxAudioWeightings.Items.Clear();

            // Sorted by display text, so the list order follows the resource strings rather than
            // the enum declaration order.
            var names = new List<string>(_splWeightings.GetNames());
            names.Sort();

            _comboBoxAudioWeightings.Items.AddRange(
                names.Cast<object>().ToArray());

            //set the combobox to the current value
            _comboBoxAudioWeightings.SelectedItem = _splWeightings.GetResource(advancedOptions.SplWeighting);
        }

        private void SetAccelerometerScalingList(AdvancedOptions advancedOptions)
        {
            this._accelerometerScalingComboBox.Items.Clear();

            var names = new List<string>(_accelerationUnitTypes.GetNames());
            names.Sort();

            this._accelerometerScalingComboBox.Items.AddRange(
                names.Cast<object>().ToArray());

            //set the combobox to the current value
            this._accelerometerScalingComboBox.SelectedItem =
                _accelerationUnitTypes.GetResource(advancedOptions.AccelerationUnitType);
        }

        /// <summary>
        /// Numeric values are set before the combo boxes are filled; each assignment can fire its
        /// handler and write back into the stored options.
        /// </summary>
        private void PopulateFormFromAdvancedOptions(AdvancedOptions advancedOptions)
        {
            // Clamped only from above: a stored 25000 shows as 20000, the control's designer
            // maximum.
            numericUpDownMaximumFrequency.Value = Math.Min(advancedOptions.MaxFrequencyOfInterest.Frequency,
                                                           numericUpDownMaximumFrequency.Maximum);

            // Clamped to the control's 1..64 range: a stored 0 shows as 1 and a stored 100 as 64.
            numericUpDownHarmonicMarkerCount.Value =
                Math.Min(
                    Math.Max(advancedOptions.HarmonicMarkerCount, numericUpDownHarmonicMarkerCount.Minimum),
                    numericUpDownHarmonicMarkerCount.Maximum);

            SetAudioWeightingsList(advancedOptions);
            SetAccelerometerScalingList(advancedOptions);
            SetFrequencyUnitsList(advancedOptions);
        }

        /// <summary>
        /// A file limit applies only when it is above the sensor response; otherwise the sensor
        /// response governs. Both compare against the raw Frequency number of
        /// MaxFrequencyOfInterest. Example: file 5000, sensor 3000, maximum 8000 shows the file
        /// label; file 2000, sensor 3000, maximum 8000 falls through and shows the sensor label.
        /// </summary>
        private void UpdateMenus()
        {
            Tracer.WriteLine(TraceLevel.Info,
                             "Advanced options: updating frequency limit label visibility.",
                             true);

            if (vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.HasValue)
            {
                if (vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.Value >
                    vibrationSettings.NvhHardwareConfiguration.MaxSensorFrequencyResponse)
                {
                    _labelFreqFileLimited.Visible = vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.Value <
                                                    advancedOptions.MaxFrequencyOfInterest.Frequency;
                    _labelFreqSensorLimited.Visible = false;
                    Tracer.WriteLine(TraceLevel.Info,
                             "Advanced options: frequency range limited by loaded file frequency.",
                             _labelFreqFileLimited.Visible);
                    // Returning keeps the sensor branch below from overriding the labels just set.
                    return;
                }
            }

            _labelFreqSensorLimited.Visible = vibrationSettings.NvhHardwareConfiguration.MaxSensorFrequencyResponse <
                                              advancedOptions.MaxFrequencyOfInterest.Frequency;
            _labelFreqFileLimited.Visible = false;
            Tracer.WriteLine(TraceLevel.Info,
                             "Advanced options: frequency range limited by sensor frequency.",
                             _labelFreqSensorLimited.Visible);
        }

        /// <summary>
        /// Handles a unit change: keeps the numeric frequency and swaps only the unit, rebuilt from
        /// the selected symbol; the warning labels are not refreshed here.
        /// </summary>
        private void OnMouseAtFrequency(object clicksource, EventArgs eventcontents)
        {
            var units = comboBoxFrequencyUnits.SelectedItem.ToString();
            this.advancedOptions.MaxFrequencyOfInterest = new FrequencyValue(
                this.advancedOptions.MaxFrequencyOfInterest.Frequency, FrequencyUnitFactory.Create(units));
        }

        /// <summary>
        /// The decimal control value is cast to int and paired with the current unit, then the
        /// warning labels are recomputed against the new maximum.
        /// </summary>
        private void OnMaximumFrequency(object clicksource, EventArgs eventcontents)
        {
            this.advancedOptions.MaxFrequencyOfInterest =
                new FrequencyValue((int) numericUpDownMaximumFrequency.Value,
                                   this.advancedOptions.MaxFrequencyOfInterest.Units);

            UpdateMenus();
        }

        private void OnSplWeighting(object clicksource, EventArgs eventcontents)
        {
            this.advancedOptions.SplWeighting = (SPLWeighting) _splWeightings.FindKey((string) _comboBoxAudioWeightings.SelectedItem);
        }

        private void OnAccelerationUnitType(object clicksource, EventArgs eventcontents)
        {
            this.advancedOptions.AccelerationUnitType =
                (AccelerationUnitType) _accelerationUnitTypes.FindKey((string) this._accelerometerScalingComboBox.SelectedItem);
        }

        private void OnHarmonicMarkerCount(object clicksource, EventArgs eventcontents)
        {
            this.advancedOptions.HarmonicMarkerCount = (int) numericUpDownHarmonicMarkerCount.Value;
        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GraphOptions));
            this._comboBoxAudioWeightings = new System.Windows.Forms.ComboBox();
            this._labelAudioWeighting = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.numericUpDownMaximumFrequency = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.comboBoxFrequencyUnits = new System.Windows.Forms.ComboBox();
            this._accelerometerScalingComboBox = new ChangeConfirmingComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._labelFreqFileLimited = new System.Windows.Forms.Label();
            this._labelFreqSensorLimited = new System.Windows.Forms.Label();
            this._harmonicMarkerCountLabel = new System.Windows.Forms.Label();
            this.numericUpDownHarmonicMarkerCount = new System.Windows.Forms.NumericUpDown();
            this._accelerometerScalingLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFrequency)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHarmonicMarkerCount)).BeginInit();
            this.SuspendLayout();
            // 
            // _comboBoxAudioWeightings
            // 
            this._comboBoxAudioWeightings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxAudioWeightings.FormattingEnabled = true;
            resources.ApplyResources(this._comboBoxAudioWeightings, "_comboBoxAudioWeightings");
            this._comboBoxAudioWeightings.Name = "_comboBoxAudioWeightings";
            this._comboBoxAudioWeightings.SelectedIndexChanged += new System.EventHandler(this.OnSplWeighting);
            // 
            // _labelAudioWeighting
            // 
            resources.ApplyResources(this._labelAudioWeighting, "_labelAudioWeighting");
            this._labelAudioWeighting.Name = "_labelAudioWeighting";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // numericUpDownMaximumFrequency
            // 
            this.numericUpDownMaximumFrequency.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            resources.ApplyResources(this.numericUpDownMaximumFrequency, "numericUpDownMaximumFrequency");
            this.numericUpDownMaximumFrequency.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this.numericUpDownMaximumFrequency.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownMaximumFrequency.Name = "numericUpDownMaximumFrequency";
            this.numericUpDownMaximumFrequency.Value = new decimal(new int[] {
            350,
            0,
            0,
            0});
            this.numericUpDownMaximumFrequency.ValueChanged += new System.EventHandler(this.OnMaximumFrequency);
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // comboBoxFrequencyUnits
            // 
            this.comboBoxFrequencyUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFrequencyUnits.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFrequencyUnits, "comboBoxFrequencyUnits");
            this.comboBoxFrequencyUnits.Name = "comboBoxFrequencyUnits";
            this.comboBoxFrequencyUnits.SelectedIndexChanged += new System.EventHandler(this.OnMouseAtFrequency);
            // 
            // _accelerometerScalingComboBox
            // 
            this._accelerometerScalingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._accelerometerScalingComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._accelerometerScalingComboBox, "_accelerometerScalingComboBox");
            this._accelerometerScalingComboBox.Name = "_accelerometerScalingComboBox";
            this._accelerometerScalingComboBox.SelectedIndexChanged += new System.EventHandler(this.OnAccelerationUnitType);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._labelFreqFileLimited);
            this.groupBox2.Controls.Add(this._labelFreqSensorLimited);
            this.groupBox2.Controls.Add(this._harmonicMarkerCountLabel);
            this.groupBox2.Controls.Add(this.numericUpDownHarmonicMarkerCount);
            this.groupBox2.Controls.Add(this._accelerometerScalingLabel);
            this.groupBox2.Controls.Add(this._accelerometerScalingComboBox);
            this.groupBox2.Controls.Add(this.comboBoxFrequencyUnits);
            this.groupBox2.Controls.Add(this.label19);
            this.groupBox2.Controls.Add(this.numericUpDownMaximumFrequency);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this._labelAudioWeighting);
            this.groupBox2.Controls.Add(this._comboBoxAudioWeightings);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // _labelFreqFileLimited
            // 
            this._labelFreqFileLimited.BackColor = System.Drawing.SystemColors.Window;
            this._labelFreqFileLimited.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this._labelFreqFileLimited, "_labelFreqFileLimited");
            this._labelFreqFileLimited.Name = "_labelFreqFileLimited";
            // 
            // _labelFreqSensorLimited
            // 
            this._labelFreqSensorLimited.BackColor = System.Drawing.SystemColors.Window;
            this._labelFreqSensorLimited.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this._labelFreqSensorLimited, "_labelFreqSensorLimited");
            this._labelFreqSensorLimited.Name = "_labelFreqSensorLimited";
            // 
            // _harmonicMarkerCountLabel
            // 
            resources.ApplyResources(this._harmonicMarkerCountLabel, "_harmonicMarkerCountLabel");
            this._harmonicMarkerCountLabel.Name = "_harmonicMarkerCountLabel";
            // 
            // numericUpDownHarmonicMarkerCount
            // 
            resources.ApplyResources(this.numericUpDownHarmonicMarkerCount, "numericUpDownHarmonicMarkerCount");
            this.numericUpDownHarmonicMarkerCount.Maximum = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this.numericUpDownHarmonicMarkerCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownHarmonicMarkerCount.Name = "numericUpDownHarmonicMarkerCount";
            this.numericUpDownHarmonicMarkerCount.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownHarmonicMarkerCount.ValueChanged += new System.EventHandler(this.OnHarmonicMarkerCount);
            // 
            // _accelerometerScalingLabel
            // 
            resources.ApplyResources(this._accelerometerScalingLabel, "_accelerometerScalingLabel");
            this._accelerometerScalingLabel.Name = "_accelerometerScalingLabel";
            // 
            // GraphOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Name = "GraphOptions";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFrequency)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHarmonicMarkerCount)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private IContainer components;
        private ComboBox _comboBoxAudioWeightings;
        private Label _labelAudioWeighting;
        private Label label9;
        private NumericUpDown numericUpDownMaximumFrequency;
        private Label label19;
        private ComboBox comboBoxFrequencyUnits;
        private ChangeConfirmingComboBox _accelerometerScalingComboBox;
        private GroupBox groupBox2;
        private Label _accelerometerScalingLabel;
        private Label _harmonicMarkerCountLabel;
        private NumericUpDown numericUpDownHarmonicMarkerCount;
        /// <summary>
        /// Red warning labels whose visibility UpdateMenus sets; at most one is shown at a time.
        /// </summary>
        private Label _labelFreqFileLimited;
        private Label _labelFreqSensorLimited;
    }
}
