/*
 * A modal dialog that edits a transmission and a set of pulley values in place. The two-argument
 * constructor loads both models into the controls. Apply writes every control back into those same
 * objects and sets DialogResult.OK. Close only sets Cancel, which leaves the models untouched. The
 * gear count spinner sets how many rows the gear ratio editor holds, and the transmission type
 * combo box resets that spinner's minimum and value. The three custom pulley rows are held as
 * parallel read-only collections, so the name, short name and value at one index describe one
 * pulley.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QuavoRix;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public partial class BasicDatabasePopup : Form
    {
        /// <summary>
        /// Bounds pushed into the gear ratio editor by the constructor, replacing the values the
        /// designer set.
        /// </summary>
        public const int MinimumGearRatioValue = 0;
        public const int MaximumGearRatioValue = 20;

        /// <summary>
        /// Number of custom pulley rows the loops walk; it must not exceed the length of the three
        /// row collections built in the constructor.
        /// </summary>
        private readonly int _maxEditableCustomPulleyCount = 3;

        /// <summary>
        /// Gear count restored whenever the type switches to Automatic or Manual.
        /// </summary>
        private const int InitialGearCount = 5;

        /// <summary>
        /// Model object the caller owns and that Apply writes to directly; only the two-argument
        /// constructor assigns it.
        /// </summary>
        private readonly ITransmission _transmission;
        private readonly PulleyValues _pulleyValues;
        /// <summary>
        /// Parallel with the two collections below: index i in each belongs to the same custom
        /// pulley row.
        /// </summary>
        private readonly ReadOnlyCollection<TextBox> _customPulleyNameTextBoxes;
        private readonly ReadOnlyCollection<TextBox> _customPulleyShortNameTextBoxes;
        private readonly ReadOnlyCollection<NumericUpDown> _customPulleyUpDowns;

        public BasicDatabasePopup()
        {
            InitializeComponent();
            // Built after InitializeComponent, because the designer code is what creates these
            // controls.
            _customPulleyNameTextBoxes  = new ReadOnlyCollection<TextBox>(new []{ customPulleyNameTextBox1, customPulleyNameTextBox2, customPulleyNameTextBox3 });
            _customPulleyShortNameTextBoxes = new ReadOnlyCollection<TextBox>(new []{ customPulleyShortNameTextBox1, customPulleyShortNameTextBox2, customPulleyShortNameTextBox3 });
            _customPulleyUpDowns = new ReadOnlyCollection<NumericUpDown>(new[]{ customPulleyUpDown1, customPulleyUpDown2, customPulleyUpDown3 });
            StartPosition = FormStartPosition.CenterParent;
            gearRatioEditor.MinimumGearRatioValue = MinimumGearRatioValue;
            gearRatioEditor.MaximumGearRatioValue = MaximumGearRatioValue;
            // Default selection before any model is loaded; InitializeCarTransmissionUiWithCarData
            // sets it again from the model unless an earlier step in its try block throws.
            pulleyMeasurementTypeComboBox.SelectedIndex = PulleyValues.DefaultPulleyValueMeasurementType == PulleyValuesMeasurementType.Speed ? 1 : 0;
        }

        public BasicDatabasePopup(ITransmission transmission, PulleyValues pulleyValues) : this()
        {
            numericUpDownGearCount.Maximum = VibrationAnalyser.MaximumNumberOfGearsSupported;
            // The transfer ratio can only be edited for all-wheel or four-wheel drive; its stored
            // value is still loaded and written back either way.
            TransferRatio.Enabled = transmission.DriveType == Vibrations.TransmissionDriveType.AllWheelDrive || transmission.DriveType == Vibrations.TransmissionDriveType.FourWheelDrive;
            _transmission = transmission;
            _pulleyValues = pulleyValues;
            if (VibrationAnalyser.UseAdvancedPowertrainEditor)
            {
                numericUpDownGearCount.Maximum = VibrationAnalyser.MaximumNumberOfGearsSupported;
            }
            else
            {
                // Raises the limit to the model's gear count when that is larger, so loading the
                // count cannot exceed Maximum; e.g. a supported maximum of 8 and a 10-gear model
                // give a Maximum of 10.
                numericUpDownGearCount.Maximum = Math.Max(VibrationAnalyser.MaximumNumberOfGearsSupported, _transmission.GearCount);
            }
            
            // Runs after the models are stored and Maximum is set, because it reads both models
            // and writes the gear count into the spinner.
            InitializeCarTransmissionUiWithCarData();
        }

        public ReadOnlyCollection<TextBox> CustomPulleyNameTextBoxes
        {
            get { return _customPulleyNameTextBoxes; }
        }

        public ReadOnlyCollection<TextBox> CustomPulleyShortNameTextBoxes
        {
            get { return _customPulleyShortNameTextBoxes; }
        }

        public ReadOnlyCollection<NumericUpDown> CustomPulleyUpDowns
        {
            get { return _customPulleyUpDowns; }
        }

        public int MaxEditableCustomPulleyCount
        {
            get { return _maxEditableCustomPulleyCount; }
        }

        /// <summary>
        /// Copies only as many values as both sides allow: with 6 values and 5 slots, the first 5
        /// are copied. Slots past the input keep their current value, and null input changes
        /// nothing.
        /// </summary>
        public static void InitializeGearRatioEditorWithGearRatioValues(double[] requiredValues, GearRatioCollection collection)
        {
            if (requiredValues != null)
            {
                for (int i = 0; i < requiredValues.Length; i++)
                {
                    if (i < collection.Count)
                    {
                        collection[i] = (decimal) requiredValues[i];
                    }
                }
            }
        }

        public static void UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(Vibrations.TransmissionGearType transmissionType, NumericUpDown gearCountNumericUpDown)
        {
            // Hybrid may have zero gears and every other type needs at least one; raising Minimum
            // above the current value makes NumericUpDown lift the value to Minimum.
            gearCountNumericUpDown.Minimum = transmissionType == Vibrations.TransmissionGearType.Hybrid ? 0 : 1;
        }

        public static void UpdateNumberOfGearsInUiBasedOnTransmissionType(Vibrations.TransmissionGearType transmissionType, NumericUpDown gearCountNumericUpDown)
        {
            // Automatic and Manual reset to 5 and stay editable, CVT is fixed at 2 and Hybrid at
            // 0. Setting Value fires ValueChanged when it changes, and that handler resizes the
            // gear ratio editor. Any other value throws, including the -1 cast from an empty combo
            // selection.
            switch (transmissionType)
            {
                case Vibrations.TransmissionGearType.Automatic:
                    gearCountNumericUpDown.Value = InitialGearCount;
                    gearCountNumericUpDown.Enabled = true;
                    break;
                case Vibrations.TransmissionGearType.Manual:
                    gearCountNumericUpDown.Value = InitialGearCount;
                    gearCountNumericUpDown.Enabled = true;
                    break;
                case Vibrations.TransmissionGearType.CVT:
                    gearCountNumericUpDown.Value = 2;
                    gearCountNumericUpDown.Enabled = false;
                    break;
                case Vibrations.TransmissionGearType.Hybrid:
                    gearCountNumericUpDown.Value = 0;
                    gearCountNumericUpDown.Enabled = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("transmissionType", transmissionType, null);
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal form; nothing is written back to the models.
            DialogResult = DialogResult.Cancel;
            /* Cancel - close dialog box without changing settings */
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            // The models are updated before DialogResult is set, so the caller sees the new values
            // once ShowDialog returns.
            UpdatedModelDataFromCarTransmissionUi();
            DialogResult = DialogResult.OK;
        }

        private void numericUpDownGearCount_ValueChanged(object sender, EventArgs e)
        {
            UpdateGearRatioControlWithCurrentNumberOfGears();
        }

        private void UpdateGearRatioControlWithCurrentNumberOfGears()
        {
            int gearCount = (int)numericUpDownGearCount.Value;
            // Resizes the editor's ratio list to the spinner value, passing the editor's minimum
            // ratio along with the new count.
            gearRatioEditor.GearRatios.SetCount(gearCount, gearRatioEditor.MinimumGearRatioValue);
            // Column headings are hidden when there are no gear rows, as with a Hybrid at 0 gears.
            GearLabel.Visible = gearCount > 0;
            RatioLabel.Visible = gearCount > 0;
        }

        private void UpdatedModelDataFromCarTransmissionUi()
        {
            // Replaces the ratios wholesale, so the model's gear list ends up with exactly the
            // editor's row count.
            _transmission.GearRatios.Clear();
            _transmission.GearRatios.AddRange(ConvertToDoubleArray(gearRatioEditor.GearRatios));
            // The combo index is cast straight to the enum, so the item order in the combo box
            // must match the enum order.
            _transmission.GearType = (Vibrations.TransmissionGearType) comboBoxTransmissionType.SelectedIndex;
            _transmission.FinalDriveRatio1to4 = (double) numericUpDownFinalDriveAxle1_4.Value;
            _transmission.FinalDriveRatio5to6 = (double) numericUpDownFinalDriveAxle5_6.Value;
            _transmission.TransferRatio = (double) TransferRatio.Value;
            _transmission.DifferentialRatio = (double) RearDifRatio.Value;
            _pulleyValues.Crankshaft = (double) numericUpDownCrankshaftPully.Value;
            _pulleyValues.Alternator = (double) numericUpDownAlternatorPully.Value;
            _pulleyValues.AirCompressor = (double) numericUpDownACCompressorPully.Value;
            _pulleyValues.WaterPump = (double) numericUpDownWaterPumpPully.Value;
            _pulleyValues.PowerSteering = (double) numericUpDownPowerSteeringPump.Value;
            UpdateModelCustomPulleyCollection(_pulleyValues.CustomPulleys);
            _pulleyValues.PulleyValuesMeasurementType = pulleyMeasurementTypeComboBox.SelectedIndex == 0 ? PulleyValuesMeasurementType.Speed : PulleyValuesMeasurementType.Speed;
        }

        /// <summary>
        /// Sets the combo index first: its SelectedIndexChanged handler resets the gear count for
        /// the type, and the model's count written afterwards then overrides that reset.
        /// </summary>
        private void InitializeCarTransmissionUiWithCarData()
        {
            comboBoxTransmissionType.SelectedIndex = (int)_transmission.GearType;
            int numberOfGears = _transmission.GearCount;
            // A zero-gear model under a non-Hybrid type is shown as 1 gear, because Minimum is 1
            // there.
            numericUpDownGearCount.Value = Math.Max(numberOfGears, numericUpDownGearCount.Minimum);
            // Called directly because ValueChanged does not fire when the spinner already holds
            // this value, and the editor must be sized before the ratios are copied in.
            UpdateGearRatioControlWithCurrentNumberOfGears();
            InitializeGearRatioEditorWithGearRatioValues(_transmission.GearRatios.ToArray(), gearRatioEditor.GearRatios);
            // A pulley value that cannot convert to decimal or lies outside its spinner's range
            // throws; the error is logged and the remaining pulley fields keep their current
            // values.
            try
            {
                numericUpDownCrankshaftPully.Value = (decimal) _pulleyValues.Crankshaft;
                numericUpDownAlternatorPully.Value = (decimal) _pulleyValues.Alternator;
                numericUpDownACCompressorPully.Value = (decimal) _pulleyValues.AirCompressor;
                numericUpDownWaterPumpPully.Value = (decimal) _pulleyValues.WaterPump;
                numericUpDownPowerSteeringPump.Value = (decimal) _pulleyValues.PowerSteering;
                InitializeUiCustomPulleyCollection(_pulleyValues.CustomPulleys);
                pulleyMeasurementTypeComboBox.SelectedIndex = _pulleyValues.PulleyValuesMeasurementType == PulleyValuesMeasurementType.Speed ? 0 : 1;
            }
            catch (Exception exception)
            {
                Tracer.WriteLine(TraceLevel.Error, exception.Message, exception.StackTrace, true);
            }
            // These lines are outside the try block, so an out-of-range ratio here throws out of
            // the constructor.
            numericUpDownFinalDriveAxle1_4.Value = (decimal) _transmission.FinalDriveRatio1to4;
            numericUpDownFinalDriveAxle5_6.Value = (decimal) _transmission.FinalDriveRatio5to6;
            TransferRatio.Value = (decimal) _transmission.TransferRatio;
            RearDifRatio.Value = (decimal) _transmission.DifferentialRatio;
        }

        private void InitializeUiCustomPulleyCollection(CustomPulleyCollection customPulleyCollection)
        {
            // Always fills all three rows: rows past the model's count get a blank name and 0, and
            // model entries past the third are not shown.
            for (int uiIndex = 0; uiIndex < MaxEditableCustomPulleyCount; uiIndex++)
            {
                CustomPulley modelPulley = (uiIndex >= customPulleyCollection.Count)
                                             ? new CustomPulley(string.Empty, string.Empty, 0.0)
                                             : customPulleyCollection[uiIndex];
                InitializeEditableUiCustomPulley(uiIndex, modelPulley);
            }
        }

        private void InitializeEditableUiCustomPulley(int index, CustomPulley pulley)
        {
            // Setting the name fires TextChanged, which regenerates the short name. The stored
            // short name is therefore assigned after it and wins.
            CustomPulleyNameTextBoxes[index].Text = pulley.Name;
            CustomPulleyShortNameTextBoxes[index].Text = pulley.ShortName;
            CustomPulleyUpDowns[index].Value = (decimal) pulley.Value;
        }

        private void UpdateModelCustomPulleyCollection(CustomPulleyCollection customPulleyCollection)
        {
            // Appends rows the collection lacks and replaces an entry only where Equals reports a
            // difference; entries past the third are kept. A model with one pulley therefore holds
            // three after Apply, two of them from blank rows.
            for (int uiIndex = 0; uiIndex < MaxEditableCustomPulleyCount; uiIndex++)
            {
                CustomPulley customPulleyFromUi = GetCustomPulleyFromEditableUi(uiIndex);

                if (uiIndex >= customPulleyCollection.Count)
                    customPulleyCollection.Add(customPulleyFromUi);
                else if (!customPulleyFromUi.Equals(customPulleyCollection[uiIndex]))
                    customPulleyCollection[uiIndex] = customPulleyFromUi;
            }
        }

        private CustomPulley GetCustomPulleyFromEditableUi(int index)
        {
            return new CustomPulley(CustomPulleyNameTextBoxes[index].Text, CustomPulleyShortNameTextBoxes[index].Text, (double) CustomPulleyUpDowns[index].Value);
        }

        private void transmissionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateMinimumAndCurrentValueForGearCountNumericUpDownBaseOnTransmissionType();
        }

        private void customPulleyNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // One handler serves all three name boxes, so the row is found from the sender.
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                TextBox shortNameTextBox = GetCorrespondingShortNameTextBoxForNameTextBox(textBox);
                if (shortNameTextBox != null)
                {
                    string customPulleyName = textBox.Text;
                    string newShortName = GetShortPulleyName(customPulleyName);
                    shortNameTextBox.Text = newShortName;   
                }
            }
        }

        private TextBox GetCorrespondingShortNameTextBoxForNameTextBox(TextBox textBox)
        {
            // The name box's position in its collection picks the short name box at the same
            // position.
            int indexOfTextBox = CustomPulleyNameTextBoxes.IndexOf(textBox);
            if (indexOfTextBox >= CustomPulleyShortNameTextBoxes.Count)
                return null;

            return CustomPulleyShortNameTextBoxes[indexOfTextBox];
        }

        private static string GetShortPulleyName(string baseString)
        {
            var newString = new StringBuilder();

            // The leading space lets the first word count as a word start.
            baseString = " " + baseString;

            // Stops one short of the end because each step reads the character after the current
            // one. "water pump" gives W at the space before it, then P, and stops at "WP".
            // "alternator" gives "A", and an empty string gives "".
            for (int counter = 0; counter < baseString.Length - 1; counter++)
            {
                if (baseString[counter] == ' ')
                {
                    char nextChar = baseString[counter + 1];

                    // Consecutive spaces are skipped, because only a non-space after a space
                    // counts as a word start.
                    if (nextChar != ' ')
                    {
                        newString.Append(char.ToUpper(nextChar));
                        if (newString.Length >= 2)
                            break;
                    }
                }
            }

            return newString.ToString();
        }

        private static double[] ConvertToDoubleArray(IEnumerable<decimal> values)
        {
            return values.Select(a => (double) a).ToArray();
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            // ClearGearRatios ends by resetting the gear count for the current type, so the editor
            // may also be resized.
            ClearGearRatios();
            ClearPulleyRatios();
        }

        /// <summary>
        /// The final drive, transfer and differential ratio controls are cleared here as well. The
        /// model changes only through Apply.
        /// </summary>
        private void ClearPulleyRatios()
        {
            numericUpDownCrankshaftPully.Value = 0;
            numericUpDownAlternatorPully.Value = 0;
            numericUpDownACCompressorPully.Value = 0;
            numericUpDownWaterPumpPully.Value = 0;
            numericUpDownPowerSteeringPump.Value = 0;
            for (int i = 0; i < MaxEditableCustomPulleyCount; i++)
            {
                _customPulleyUpDowns[i].Value = 0;
            }
            numericUpDownFinalDriveAxle1_4.Value = 0;
            numericUpDownFinalDriveAxle5_6.Value = 0;
            TransferRatio.Value = 0;
            RearDifRatio.Value = 0;
        }

        private void ClearGearRatios()
        {
            // Zeroes the existing rows without changing their count; the gear count reset that
            // follows may then change the count.
            for (int i = 0; i < gearRatioEditor.GearRatios.Count; i++)
            {
                gearRatioEditor.GearRatios[i] = 0;
            }

            numericUpDownFinalDriveAxle1_4.Value = 0;
            numericUpDownFinalDriveAxle5_6.Value = 0;
            TransferRatio.Value = 0;
            RearDifRatio.Value = 0;
            UpdateMinimumAndCurrentValueForGearCountNumericUpDownBaseOnTransmissionType();
        }

        private void UpdateMinimumAndCurrentValueForGearCountNumericUpDownBaseOnTransmissionType()
        {
            int gearType = comboBoxTransmissionType.SelectedIndex;
            // Minimum is set before Value, so Hybrid's minimum of 0 is in place before its value
            // of 0 is assigned.
            UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType((Vibrations.TransmissionGearType)gearType, numericUpDownGearCount);
            UpdateNumberOfGearsInUiBasedOnTransmissionType((Vibrations.TransmissionGearType)gearType, numericUpDownGearCount);
        }
    }
}
