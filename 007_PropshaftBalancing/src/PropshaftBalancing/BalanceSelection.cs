/*
 * A modal dialog that loads an existing balance configuration into its controls, lets the user
 * pick a measurement mode (phase or three-point) and a weight type (nut, dual nut, free or
 * jubilee), and on Start builds a new configuration object from the control values. The
 * constructor fills the controls from the given config, then runs the unit and type handlers so
 * that row visibility matches what was loaded. Those handlers show or collapse rows of the details
 * table through SetRow. Changing the imbalance unit converts both thresholds through grams into
 * the new unit. Config holds the input object until a successful Start replaces it, so a cancelled
 * dialog hands back the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing
{
    public class BalanceSelection : Form, IBalanceDialog
    {
        #region Open VSEd

        /// <summary>
        /// Copied from the input config and written back unchanged on Start, because no control on
        /// the form edits it.
        /// </summary>
        private readonly Boolean _showDirectionOfRotation;
        private IBalanceConfig _config;

        #endregion

        #region Code

        /// <summary>
        /// Expects a non-null config. Stored values for the numeric controls must lie within each
        /// control's Minimum and Maximum, because only the circumference is adjusted here and
        /// NumericUpDown.Value throws ArgumentOutOfRangeException outside that range.
        /// </summary>
        public BalanceSelection(IBalanceConfig original)
        {
            InitializeComponent();
            // Only strobe configs preselect phase measurement; every other config opens in
            // three-point mode.
            if (original is IStrobeBalanceConfig)
            {
                _phaseRadioButton.Checked = true;
            }
            else
            {
                _threePointRadioButton.Checked = true;
            }

            // Index 0 is degrees and index 1 millimetres, the same order the Start handler reads back.
            _angleUnits.SelectedIndex = original.AngleUnit == ImbalanceAngleUnit.Degrees ? 0 : 1;
            // A stored circumference below the control minimum is raised to it, so 0 becomes 100.
            _circumference.Value = Math.Max((decimal)original.Circumference, _circumference.Minimum);

            // The enum's numeric value is used directly as the item index, and Start maps the
            // index back through _units, so the combo order must match that array: grams,
            // gram-millimetres, gram-centimetres.
            _imbalanceUnit.SelectedIndex = (int)original.MagUnit;
            // Index 0 means counter-clockwise and 1 clockwise, which is the same mapping Start
            // uses.
            _nutDirection.SelectedIndex = original.NumberingDirection == NumberingDirection.CounterClockwise ? 0 : 1;

            // Default stacking limit for config types that carry none; the nut and free branches
            // below overwrite it.
            _maxNutsToStack.Value = 1M;
            // The concrete dual-nut type is tested before the general nut interface so that its
            // second position count and second direction are also loaded into the form.
            if (original is DualNutStrobeBalancingConfig)
            {
                _dualNutRadioButton.Checked = true;
                DualNutStrobeBalancingConfig dualNutConfig = original as DualNutStrobeBalancingConfig;
                _numNuts.Value = dualNutConfig.NumberOfPositions;
                _splitWeights.Checked = dualNutConfig.SplitWeights;
                _maxNutsToStack.Value = dualNutConfig.MaxNumberOfNutsToStack;
                _dualNumNuts.Value = dualNutConfig.NumberOfPositions2;
                _dualNutDirection.SelectedIndex = (dualNutConfig.NumberingDirection2 == NumberingDirection.CounterClockwise) ? 0 : 1;
            }
            else if (original is INutPlacementBalanceConfig)
            {
                _nutRadioButton.Checked = true;
                INutPlacementBalanceConfig nutConfig = original as INutPlacementBalanceConfig;
                _numNuts.Value = nutConfig.NumberOfPositions;
                _splitWeights.Checked = nutConfig.SplitWeights;
                _maxNutsToStack.Value = nutConfig.MaxNumberOfNutsToStack;
            }
            else if (original is IFreeWeightBalanceConfig)
            {
                _freeRadioButton.Checked = true;
                _maxNutsToStack.Value = (original as IFreeWeightBalanceConfig).MaxNumberOfNutsToStack;
            }
            else
            {
                _jubileeRadioButton.Checked = true;
            }

            // Builds text such as "2.5; 5; " and then trims the trailing separator to "2.5; 5".
            // Start splits on the same two characters, so the list round-trips, and an empty list
            // leaves the box empty.
            _availableWeights.Text = String.Empty;
            foreach (var weight in original.AvailableWeights)
            {
                _availableWeights.Text += weight.ToString() + "; ";
            }
            _availableWeights.Text = _availableWeights.Text.Trim(';', ' ');
            _trialWeight.Value = (decimal)original.TrialWeight;
            _lowerThresh.Value = (decimal)original.InbalanceLowThresh;
            _upperThresh.Value = (decimal)original.InbalanceHighThresh;
            // The stored centre and width become a min/max pair: DesiredRPM 1300 with range 200
            // gives 1200 and 1400. Start recomputes the same centre and width from those two
            // values.
            _minRPM.Value = (decimal)(original.DesiredRPM - original.DesiredRPMRange / 2);
            _maxRPM.Value = (decimal)(original.DesiredRPM + original.DesiredRPMRange / 2);
            _noOfCaptures.Value = (decimal)original.NumberOfCaptures;

            _showDirectionOfRotation = original.ShowDirectionOfRotation;
            // Set before the handlers run; if the dialog is cancelled, this same object is what
            // Config returns.
            Config = original;

            // Called directly because an assignment above that leaves a control's state unchanged
            // raises no change event, for example checking the nut button that the designer
            // already checks. Without these calls the rows would not reflect the loaded config.
            _imbalenceUnit_Changed(null, EventArgs.Empty);

            _balanceType_Changed(null, EventArgs.Empty);
        }

        #endregion
        /// <summary>
        /// Starts as the config passed to the constructor and is replaced only by a Start that
        /// passes validation.
        /// </summary>
        public IBalanceConfig Config
        {
            get
            {
                return _config;
            }
            private set
            {
                this._config = value;
            }
        }

        /// <summary>
        /// Closes the dialog in code through the same path as the Cancel button, so Config keeps
        /// the input object.
        /// </summary>
        public void Cancel()
        {
            _cancelButton_Click(null, null);
        }

        /// <summary>
        /// Shared handler for the angle-unit and imbalance-unit combos, and also run after every
        /// type change. grams is true when the angle unit is millimetres or the magnitude unit is
        /// not plain grams. The circumference row is then shown, and it is always shown for the
        /// free and jubilee types.
        /// </summary>
        private void _imbalenceUnit_Changed(Object sender, EventArgs e)
        {
            var grams = _angleUnits.SelectedIndex > 0 || _imbalanceUnit.SelectedIndex > 0;
            var isNut = _dualNutRadioButton.Checked || _nutRadioButton.Checked;
            SetRow(9, grams || !isNut);

            // Skipped while PreviouslySelectedIndex is negative. Otherwise both thresholds are
            // converted from the unit at that index to the one now selected.
            if (_imbalanceUnit.PreviouslySelectedIndex >= 0)
            {
                // Dividing the circumference by 2π gives the radius used for scaling; the default
                // of 500 gives about 79.6.
                var circumference = (Double)_circumference.Value / (2 * Math.PI);

                // Each threshold passes through grams: first out of the old unit, then into the
                // new one. The result is clamped into the control's range of 0.1 to 20000, so the
                // Value setter cannot throw.
                var oldGrams = PropshaftBalancing.WeightPlacement.ImbalanceScaling.ScaledImbalanceToWeightInGrams((Double)_upperThresh.Value, _units[_imbalanceUnit.PreviouslySelectedIndex], circumference);
                _upperThresh.Value = Math.Max(Math.Min((decimal)WeightPlacement.ImbalanceScaling.WeightToScaledImbalance(oldGrams, _units[_imbalanceUnit.SelectedIndex], circumference), _upperThresh.Maximum), _upperThresh.Minimum);

                var bottomGrams = PropshaftBalancing.WeightPlacement.ImbalanceScaling.ScaledImbalanceToWeightInGrams((Double)_lowerThresh.Value, _units[_imbalanceUnit.PreviouslySelectedIndex], circumference);
                _lowerThresh.Value = Math.Max(Math.Min((decimal)WeightPlacement.ImbalanceScaling.WeightToScaledImbalance(bottomGrams, _units[_imbalanceUnit.SelectedIndex], circumference), _lowerThresh.Maximum), _lowerThresh.Minimum);
            }
        }

        private void _imbalanceUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            _imbalenceUnit_Changed(sender, e);
        }

        /// <summary>
        /// A hidden row gets an absolute height of 0, which also hides its column-0 label, while
        /// the column-1 control is made invisible explicitly. Every row from 0 to 15 has a control
        /// in column 1, so the lookup finds one for each index used here.
        /// </summary>
        private void SetRow(Int32 rowIndex, Boolean gramsEnabled)
        {
            _detailsTableLayout.RowStyles[rowIndex] = new RowStyle(gramsEnabled ? SizeType.AutoSize : SizeType.Absolute, 0.0f);
            _detailsTableLayout.GetControlFromPosition(1, rowIndex).Visible = gramsEnabled;
        }

        /// <summary>
        /// Maps imbalance-unit combo indices to units. Start writes _units[SelectedIndex] to
        /// MagUnit, and the threshold conversion reads both the old and the new entry from it.
        /// </summary>
        readonly PropshaftBalancing.Config.Interfaces.ImbalanceMagUnit[] _units = { PropshaftBalancing.Config.Interfaces.ImbalanceMagUnit.Grams, PropshaftBalancing.Config.Interfaces.ImbalanceMagUnit.GramMillimeters, PropshaftBalancing.Config.Interfaces.ImbalanceMagUnit.GramCentimeters };

        /// <summary>
        /// With RemoveEmptyEntries, both "2.5; 5" and "2.5;;5" parse to two values.
        /// </summary>
        private static readonly char[] _weightSeparators = { ';', ' ' };

        /// <summary>
        /// Attached only to the dual-nut button; the other type buttons use the two-argument
        /// overload below, and both lead to the same routine. CheckedChanged fires for the button
        /// being cleared and for the one being set, so a switch runs the routine twice and ends
        /// with the same layout.
        /// </summary>
        private void _balanceType_CheckedChanged(object sender, EventArgs e)
        {
            _balanceType_Changed();
        }

        /// <summary>
        /// Row map: 0 weights, 8 angle unit, 9 circumference, 10 nut count, 11 split weights, 12
        /// nut direction, 13 stacking limit, 14 and 15 the second nut set. Nut types show 0 and 10
        /// to 13. Free shows 0, 8, 9, 12 and 13. Jubilee shows 8, 9 and 12.
        /// </summary>
        private void _balanceType_Changed()
        {
            var isNut = _dualNutRadioButton.Checked || _nutRadioButton.Checked;
            try
            {
                // Layout is suspended while the rows are rewritten so the table lays out once. The
                // finally block resumes it even if a row update throws.
                SuspendLayout();
                // first, turn everything off
                for (int i = 8; i < 14; i++)
                {
                    SetRow(i, false);
                }
                if (isNut)
                {
                    // turn on nut-specific stuff
                    for (int i = 10; i < 14; i++)
                    {
                        SetRow(i, true);
                    }
                    SetRow(0, true);
                }
                else
                {
                    for (int i = 8; i < 10; i++)
                    {
                        SetRow(i, true);
                    }

                    SetRow(12, true);
                    if (_freeRadioButton.Checked)
                    {
                        SetRow(13, true);
                    }

                    SetRow(0, !_jubileeRadioButton.Checked);
                }

                // Runs after the loop because the loop hides row 9. For nut types this shows the
                // circumference again when a millimetre angle unit or a scaled imbalance unit
                // needs it.
                _imbalenceUnit_Changed(null, EventArgs.Empty);
            }
            finally
            {
                this.ResumeLayout();
            }
            _angleUnits.Visible = !isNut;
            _numNuts.Visible = isNut;
            // The rows for the second nut set appear only for the dual-nut type, in either
            // measurement mode.
            SetRow(14, _dualNutRadioButton.Checked);
            SetRow(15, _dualNutRadioButton.Checked);
        }

        private void _balanceType_Changed(object sender, EventArgs e)
        {
            _balanceType_Changed();
        }

        /// <summary>
        /// Invalid input returns silently and leaves the dialog open with Config unchanged. The
        /// maximum RPM must be strictly above the minimum, and the upper threshold strictly above
        /// the lower.
        /// </summary>
        private void _startButton_Click(object sender, EventArgs e)
        {
            if (_maxRPM.Value <= _minRPM.Value) return;
            if (_upperThresh.Value <= _lowerThresh.Value) return;

            Double[] weights;
            try
            {
                // Parsed with the current culture. An empty box yields an empty array, while any
                // token that is not a number throws, and the catch below ends Start.
                weights = Array.ConvertAll<String, Double>(_availableWeights.Text.Split(_weightSeparators, StringSplitOptions.RemoveEmptyEntries), Convert.ToDouble);
            }
            catch (Exception)
            {
                return;
            }

            // The concrete config type depends on both the measurement mode and the weight type.
            // Only the nut and dual-nut types take the position count, split and numbering
            // settings from the form.
            if (_phaseRadioButton.Checked)
            {
                if (_nutRadioButton.Checked)
                {
                    Config = new NutStrobeBalancingConfig()
                    {
                        NumberOfPositions = (Int32)_numNuts.Value,
                        SplitWeights = _splitWeights.Checked,
                        StartNumber = 1,
                        NumberingDirection = _nutDirection.SelectedIndex == 0 ? NumberingDirection.CounterClockwise : NumberingDirection.Clockwise,
                        MaxNumberOfNutsToStack = (Int32)_maxNutsToStack.Value
                    };
                }
                else if (_dualNutRadioButton.Checked)
                {
                    Config = new DualNutStrobeBalancingConfig()
                    {
                        NumberOfPositions = (Int32)_numNuts.Value,
                        SplitWeights = _splitWeights.Checked,
                        StartNumber = 1,
                        NumberingDirection = _nutDirection.SelectedIndex == 0 ? NumberingDirection.CounterClockwise : NumberingDirection.Clockwise,
                        MaxNumberOfNutsToStack = (Int32)_maxNutsToStack.Value,
                        NumberOfPositions2 = (Int32)_dualNumNuts.Value,
                        NumberingDirection2 = _dualNutDirection.SelectedIndex == 0 ? NumberingDirection.CounterClockwise : NumberingDirection.Clockwise
                    };
                }
                else if (_freeRadioButton.Checked)
                {
                    Config = new FreeStrobeBalanceConfig()
                    {
                        MaxNumberOfNutsToStack = (Int32)_maxNutsToStack.Value
                    };
                }
                else if (_jubileeRadioButton.Checked)
                {
                    Config = new JubileeStrobeBalanceConfig();
                }
            }
            else
            {
                if (_nutRadioButton.Checked)
                {
                    Config = new NutNoPhaseBalanceConfig()
                    {
                        NumberOfPositions = (Int32)_numNuts.Value,
                        SplitWeights = _splitWeights.Checked,
                        StartNumber = 1,
                        MaxNumberOfNutsToStack = (Int32)_maxNutsToStack.Value
                    };
                }
                else if (_dualNutRadioButton.Checked)
                {
                    Config = new DualNutStrobeBalancingConfig()
                    {
                        NumberOfPositions = (Int32)_numNuts.Value,
                        SplitWeights = _splitWeights.Checked,
                        StartNumber = 1,
                        MaxNumberOfNutsToStack = (Int32)_maxNutsToStack.Value,
                        NumberOfPositions2 = (Int32)_dualNumNuts.Value,
                        StartNumber2 = 1,
                        NumberingDirection2 = _dualNutDirection.SelectedIndex == 0 ? NumberingDirection.CounterClockwise : NumberingDirection.Clockwise
                    };
                }
                else if (_freeRadioButton.Checked)
                {
                    Config = new FreeNoPhaseBalanceConfig()
                    {
                        MaxNumberOfNutsToStack = (Int32)_maxNutsToStack.Value
                    };
                }
                else if (_jubileeRadioButton.Checked)
                {
                    Config = new JubileeNoPhaseBalanceConfig();
                }
            }

            // Applied after construction to every type, so it also sets the direction on the
            // three-point configs whose initialisers leave it out.
            Config.NumberingDirection = _nutDirection.SelectedIndex == 0 ? NumberingDirection.CounterClockwise : NumberingDirection.Clockwise;
            Config.AvailableWeights = weights;
            Config.TrialWeight = (Double)_trialWeight.Value;
            Config.InbalanceLowThresh = (Double)_lowerThresh.Value;
            Config.InbalanceHighThresh = (Double)_upperThresh.Value;
            // Stored as centre and full width: 1200 to 1400 gives DesiredRPM 1300 and range 200,
            // and the constructor reverses this.
            Config.DesiredRPM = (Int32)(_minRPM.Value + (_maxRPM.Value - _minRPM.Value) / 2);
            Config.DesiredRPMRange = (Int32)(_maxRPM.Value - _minRPM.Value);
            Config.NumberOfCaptures = (Int32)_noOfCaptures.Value;
            Config.ShowDirectionOfRotation = _showDirectionOfRotation;

            Config.MagUnit = _units[_imbalanceUnit.SelectedIndex];
            // Index 0 of the angle combo means degrees; any other index means millimetres.
            Config.AngleUnit = _angleUnits.SelectedIndex == 0 ? PropshaftBalancing.Config.Interfaces.ImbalanceAngleUnit.Degrees : PropshaftBalancing.Config.Interfaces.ImbalanceAngleUnit.Millimeters;
            // The circumference control has no decimal places, so the Int32 cast drops nothing.
            Config.Circumference = (Int32)_circumference.Value;

            // Setting DialogResult before Close makes ShowDialog return OK to the caller.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// Disposes the designer component container on explicit disposal; the base form disposes
        /// its child controls.
        /// </summary>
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(BalanceSelection));
            this._maintableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._dualNutRadioButton = new System.Windows.Forms.RadioButton();
            this._jubileeRadioButton = new System.Windows.Forms.RadioButton();
            this._freeRadioButton = new System.Windows.Forms.RadioButton();
            this._nutRadioButton = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._threePointRadioButton = new System.Windows.Forms.RadioButton();
            this._phaseRadioButton = new System.Windows.Forms.RadioButton();
            this._detailsTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.label13 = new System.Windows.Forms.Label();
            this._splitWeights = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this._numNuts = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._availableWeights = new System.Windows.Forms.TextBox();
            this._trialWeight = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this._maxRPM = new System.Windows.Forms.NumericUpDown();
            this._minRPM = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._lowerThresh = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this._upperThresh = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this._noOfCaptures = new System.Windows.Forms.NumericUpDown();
            this._nutDirection = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this._angleUnits = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this._circumference = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this._imbalanceUnit = new PropshaftBalancing.Controls.AdvancedComboBox();
            this._labelNumNutsToStack = new System.Windows.Forms.Label();
            this._maxNutsToStack = new System.Windows.Forms.NumericUpDown();
            this._lblDualNutDirection = new System.Windows.Forms.Label();
            this._lblDualNumNuts = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._startButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._dualNumNuts = new System.Windows.Forms.NumericUpDown();
            this._dualNutDirection = new System.Windows.Forms.ComboBox();
            this._maintableLayout.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._detailsTableLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numNuts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._trialWeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxRPM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._minRPM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._lowerThresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._upperThresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._noOfCaptures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._circumference)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxNutsToStack)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dualNumNuts)).BeginInit();
            this.SuspendLayout();
            // 
            // _maintableLayout
            // 
            resources.ApplyResources(this._maintableLayout, "_maintableLayout");
            this._maintableLayout.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this._maintableLayout.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this._maintableLayout.Controls.Add(this._detailsTableLayout, 0, 2);
            this._maintableLayout.Controls.Add(this.tableLayoutPanel1, 0, 3);
            this._maintableLayout.Name = "_maintableLayout";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._dualNutRadioButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._jubileeRadioButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._freeRadioButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._nutRadioButton, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _dualNutRadioButton
            // 
            resources.ApplyResources(this._dualNutRadioButton, "_dualNutRadioButton");
            this._dualNutRadioButton.Name = "_dualNutRadioButton";
            this._dualNutRadioButton.UseVisualStyleBackColor = true;
            this._dualNutRadioButton.CheckedChanged += new System.EventHandler(this._balanceType_CheckedChanged);
            // 
            // _jubileeRadioButton
            // 
            resources.ApplyResources(this._jubileeRadioButton, "_jubileeRadioButton");
            this._jubileeRadioButton.Name = "_jubileeRadioButton";
            this._jubileeRadioButton.UseVisualStyleBackColor = true;
            this._jubileeRadioButton.CheckedChanged += new System.EventHandler(this._balanceType_Changed);
            // 
            // _freeRadioButton
            // 
            resources.ApplyResources(this._freeRadioButton, "_freeRadioButton");
            this._freeRadioButton.Name = "_freeRadioButton";
            this._freeRadioButton.UseVisualStyleBackColor = true;
            this._freeRadioButton.CheckedChanged += new System.EventHandler(this._balanceType_Changed);
            // 
            // _nutRadioButton
            // 
            resources.ApplyResources(this._nutRadioButton, "_nutRadioButton");
            this._nutRadioButton.Checked = true;
            this._nutRadioButton.Name = "_nutRadioButton";
            this._nutRadioButton.UseVisualStyleBackColor = true;
            this._nutRadioButton.CheckedChanged += new System.EventHandler(this._balanceType_Changed);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._threePointRadioButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._phaseRadioButton, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _threePointRadioButton
            // 
            resources.ApplyResources(this._threePointRadioButton, "_threePointRadioButton");
            this._threePointRadioButton.Name = "_threePointRadioButton";
            this._threePointRadioButton.UseVisualStyleBackColor = true;
            // 
            // _phaseRadioButton
            // 
            resources.ApplyResources(this._phaseRadioButton, "_phaseRadioButton");
            this._phaseRadioButton.Checked = true;
            this._phaseRadioButton.Name = "_phaseRadioButton";
            this._phaseRadioButton.TabStop = true;
            this._phaseRadioButton.UseVisualStyleBackColor = true;
            // 
            // _detailsTableLayout
            // 
            resources.ApplyResources(this._detailsTableLayout, "_detailsTableLayout");
            this._detailsTableLayout.Controls.Add(this.label13, 0, 12);
            this._detailsTableLayout.Controls.Add(this._splitWeights, 1, 11);
            this._detailsTableLayout.Controls.Add(this.label12, 0, 11);
            this._detailsTableLayout.Controls.Add(this._numNuts, 1, 10);
            this._detailsTableLayout.Controls.Add(this.label8, 0, 10);
            this._detailsTableLayout.Controls.Add(this.label2, 0, 1);
            this._detailsTableLayout.Controls.Add(this.label1, 0, 0);
            this._detailsTableLayout.Controls.Add(this._availableWeights, 1, 0);
            this._detailsTableLayout.Controls.Add(this._trialWeight, 1, 1);
            this._detailsTableLayout.Controls.Add(this.label4, 0, 6);
            this._detailsTableLayout.Controls.Add(this._maxRPM, 1, 6);
            this._detailsTableLayout.Controls.Add(this._minRPM, 1, 5);
            this._detailsTableLayout.Controls.Add(this.label3, 0, 5);
            this._detailsTableLayout.Controls.Add(this.label5, 0, 3);
            this._detailsTableLayout.Controls.Add(this._lowerThresh, 1, 3);
            this._detailsTableLayout.Controls.Add(this.label6, 0, 4);
            this._detailsTableLayout.Controls.Add(this._upperThresh, 1, 4);
            this._detailsTableLayout.Controls.Add(this.label7, 0, 7);
            this._detailsTableLayout.Controls.Add(this._noOfCaptures, 1, 7);
            this._detailsTableLayout.Controls.Add(this._nutDirection, 1, 12);
            this._detailsTableLayout.Controls.Add(this.label9, 0, 8);
            this._detailsTableLayout.Controls.Add(this._angleUnits, 1, 8);
            this._detailsTableLayout.Controls.Add(this.label10, 0, 9);
            this._detailsTableLayout.Controls.Add(this._circumference, 1, 9);
            this._detailsTableLayout.Controls.Add(this.label11, 0, 2);
            this._detailsTableLayout.Controls.Add(this._imbalanceUnit, 1, 2);
            this._detailsTableLayout.Controls.Add(this._labelNumNutsToStack, 0, 13);
            this._detailsTableLayout.Controls.Add(this._maxNutsToStack, 1, 13);
            this._detailsTableLayout.Controls.Add(this._lblDualNutDirection, 0, 14);
            this._detailsTableLayout.Controls.Add(this._lblDualNumNuts, 0, 15);
            this._detailsTableLayout.Controls.Add(this._dualNumNuts, 1, 15);
            this._detailsTableLayout.Controls.Add(this._dualNutDirection, 1, 14);
            this._detailsTableLayout.Name = "_detailsTableLayout";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // _splitWeights
            // 
            resources.ApplyResources(this._splitWeights, "_splitWeights");
            this._splitWeights.Checked = true;
            this._splitWeights.CheckState = System.Windows.Forms.CheckState.Checked;
            this._splitWeights.Name = "_splitWeights";
            this._splitWeights.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // _numNuts
            // 
            resources.ApplyResources(this._numNuts, "_numNuts");
            this._numNuts.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this._numNuts.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._numNuts.Name = "_numNuts";
            this._numNuts.Value = new decimal(new int[] {
            6,
            0,
            0,
            0});
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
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
            // _availableWeights
            // 
            resources.ApplyResources(this._availableWeights, "_availableWeights");
            this._availableWeights.Name = "_availableWeights";
            // 
            // _trialWeight
            // 
            this._trialWeight.DecimalPlaces = 1;
            this._trialWeight.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this._trialWeight, "_trialWeight");
            this._trialWeight.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this._trialWeight.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._trialWeight.Name = "_trialWeight";
            this._trialWeight.Value = new decimal(new int[] {
            45,
            0,
            0,
            65536});
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _maxRPM
            // 
            this._maxRPM.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            resources.ApplyResources(this._maxRPM, "_maxRPM");
            this._maxRPM.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this._maxRPM.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._maxRPM.Name = "_maxRPM";
            this._maxRPM.Value = new decimal(new int[] {
            1400,
            0,
            0,
            0});
            // 
            // _minRPM
            // 
            this._minRPM.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            resources.ApplyResources(this._minRPM, "_minRPM");
            this._minRPM.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this._minRPM.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._minRPM.Name = "_minRPM";
            this._minRPM.Value = new decimal(new int[] {
            1200,
            0,
            0,
            0});
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _lowerThresh
            // 
            this._lowerThresh.DecimalPlaces = 1;
            this._lowerThresh.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this._lowerThresh, "_lowerThresh");
            this._lowerThresh.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this._lowerThresh.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._lowerThresh.Name = "_lowerThresh";
            this._lowerThresh.Value = new decimal(new int[] {
            21,
            0,
            0,
            65536});
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _upperThresh
            // 
            this._upperThresh.DecimalPlaces = 1;
            this._upperThresh.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this._upperThresh, "_upperThresh");
            this._upperThresh.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this._upperThresh.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._upperThresh.Name = "_upperThresh";
            this._upperThresh.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // _noOfCaptures
            // 
            resources.ApplyResources(this._noOfCaptures, "_noOfCaptures");
            this._noOfCaptures.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._noOfCaptures.Name = "_noOfCaptures";
            this._noOfCaptures.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // _nutDirection
            // 
            this._nutDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._nutDirection.FormattingEnabled = true;
            this._nutDirection.Items.AddRange(new object[] {
            resources.GetString("_nutDirection.Items"),
            resources.GetString("_nutDirection.Items1")});
            resources.ApplyResources(this._nutDirection, "_nutDirection");
            this._nutDirection.Name = "_nutDirection";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // _angleUnits
            // 
            this._angleUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._angleUnits.FormattingEnabled = true;
            this._angleUnits.Items.AddRange(new object[] {
            resources.GetString("_angleUnits.Items"),
            resources.GetString("_angleUnits.Items1")});
            resources.ApplyResources(this._angleUnits, "_angleUnits");
            this._angleUnits.Name = "_angleUnits";
            this._angleUnits.SelectedIndexChanged += new System.EventHandler(this._imbalenceUnit_Changed);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // _circumference
            // 
            this._circumference.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this._circumference, "_circumference");
            this._circumference.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._circumference.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._circumference.Name = "_circumference";
            this._circumference.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // _imbalanceUnit
            // 
            this._imbalanceUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._imbalanceUnit.FormattingEnabled = true;
            this._imbalanceUnit.Items.AddRange(new object[] {
            resources.GetString("_imbalanceUnit.Items"),
            resources.GetString("_imbalanceUnit.Items1"),
            resources.GetString("_imbalanceUnit.Items2")});
            resources.ApplyResources(this._imbalanceUnit, "_imbalanceUnit");
            this._imbalanceUnit.Name = "_imbalanceUnit";
            this._imbalanceUnit.SelectedIndexChanged += new System.EventHandler(this._imbalanceUnit_SelectedIndexChanged);
            // 
            // _labelNumNutsToStack
            // 
            resources.ApplyResources(this._labelNumNutsToStack, "_labelNumNutsToStack");
            this._labelNumNutsToStack.Name = "_labelNumNutsToStack";
            // 
            // _maxNutsToStack
            // 
            resources.ApplyResources(this._maxNutsToStack, "_maxNutsToStack");
            this._maxNutsToStack.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._maxNutsToStack.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._maxNutsToStack.Name = "_maxNutsToStack";
            this._maxNutsToStack.Value = new decimal(new int[] {
            6,
            0,
            0,
            0});
            // 
            // _lblDualNutDirection
            // 
            resources.ApplyResources(this._lblDualNutDirection, "_lblDualNutDirection");
            this._lblDualNutDirection.Name = "_lblDualNutDirection";
            // 
            // _lblDualNumNuts
            // 
            resources.ApplyResources(this._lblDualNumNuts, "_lblDualNumNuts");
            this._lblDualNumNuts.Name = "_lblDualNumNuts";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._startButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._cancelButton, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _startButton
            // 
            resources.ApplyResources(this._startButton, "_startButton");
            this._startButton.Name = "_startButton";
            this._startButton.UseVisualStyleBackColor = true;
            this._startButton.Click += new System.EventHandler(this._startButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _dualNumNuts
            // 
            resources.ApplyResources(this._dualNumNuts, "_dualNumNuts");
            this._dualNumNuts.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this._dualNumNuts.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._dualNumNuts.Name = "_dualNumNuts";
            this._dualNumNuts.Value = new decimal(new int[] {
            6,
            0,
            0,
            0});
            // 
            // _dualNutDirection
            // 
            this._dualNutDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._dualNutDirection.FormattingEnabled = true;
            this._dualNutDirection.Items.AddRange(new object[] {
            resources.GetString("_dualNutDirection.Items"),
            resources.GetString("_dualNutDirection.Items1")});
            resources.ApplyResources(this._dualNutDirection, "_dualNutDirection");
            this._dualNutDirection.Name = "_dualNutDirection";
            // 
            // BalanceSelection
            // 
            this.AcceptButton = this._startButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._maintableLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BalanceSelection";
            this._maintableLayout.ResumeLayout(false);
            this._maintableLayout.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this._detailsTableLayout.ResumeLayout(false);
            this._detailsTableLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numNuts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._trialWeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxRPM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._minRPM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._lowerThresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._upperThresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._noOfCaptures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._circumference)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxNutsToStack)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._dualNumNuts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Windows Form Designer

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel _maintableLayout;
        private TableLayoutPanel tableLayoutPanel3;
        private RadioButton _jubileeRadioButton;
        private RadioButton _freeRadioButton;
        private RadioButton _nutRadioButton;
        private TableLayoutPanel tableLayoutPanel2;
        private RadioButton _threePointRadioButton;
        private RadioButton _phaseRadioButton;
        private TableLayoutPanel _detailsTableLayout;
        private CheckBox _splitWeights;
        private Label label12;
        private NumericUpDown _numNuts;
        private Label label8;
        private Label label2;
        private Label label1;
        private TextBox _availableWeights;
        private NumericUpDown _trialWeight;
        private Label label4;
        private NumericUpDown _maxRPM;
        private NumericUpDown _minRPM;
        private Label label3;
        private Label label5;
        private NumericUpDown _lowerThresh;
        private Label label6;
        private NumericUpDown _upperThresh;
        private Label label7;
        private NumericUpDown _noOfCaptures;
        private ComboBox _nutDirection;
        private Label label9;
        private ComboBox _angleUnits;
        private Label label10;
        private NumericUpDown _circumference;
        private Label label11;
        private Label label13;
        private TableLayoutPanel tableLayoutPanel1;
        private Button _startButton;
        private Button _cancelButton;
        private Label _labelNumNutsToStack;
        /// <summary>
        /// A custom combo whose PreviouslySelectedIndex drives the threshold conversion when the
        /// unit changes.
        /// </summary>
        private PropshaftBalancing.Controls.AdvancedComboBox _imbalanceUnit;
        private NumericUpDown _maxNutsToStack;
        private RadioButton _dualNutRadioButton;
        private Label _lblDualNutDirection;
        private Label _lblDualNumNuts;
        private NumericUpDown _dualNumNuts;
        private ComboBox _dualNutDirection;
        #endregion

        /// <summary>
        /// Explicit IBalanceDialog implementation so callers can show the dialog through the
        /// interface.
        /// </summary>
        System.Windows.Forms.DialogResult IBalanceDialog.ShowDialog(IWin32Window win32Window)
        {
            return this.ShowDialog(win32Window);
        }
    }
}
