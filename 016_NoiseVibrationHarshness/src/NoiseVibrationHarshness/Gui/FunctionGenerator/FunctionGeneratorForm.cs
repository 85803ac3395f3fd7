/*
 * Provides a window that drives a function generator in one of three ways: at a fixed frequency
 * set by a trackbar and a numeric box, as an up/down frequency sweep that repeats, or from a
 * vibration picked in a combo box. The constructor hooks up the generator and vibration controller
 * events, limits every frequency control to the supported range and builds the list of sources.
 * User edits flow from the controls into the generator, and generator frequency events flow back
 * into the controls; paired flags stop each side from echoing the other. Sweep bounds and duration
 * are copied into fields so that a paused sweep can resume and a finished leg can reverse. The
 * form height shrinks to hide the sections that do not apply.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Vibrations;
using System.Collections.Generic;
using NoiseVibrationHarshness.Properties;
using Velbebex.Common;
using Velbebex.Common.Controls;
using System.Linq;

#endregion // Using Directives

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
    public class FunctionGeneratorForm : Form
    {
        #region Fields

        #region Initialize by constructor

        private readonly FunctionGenerator _functionGenerator;
        private readonly VibrationController _vibrationController;
        private readonly float _minSupportedFrequencyInHz;
        /// <summary>
        /// Upper bound of the usable frequency range: the generator's own maximum, capped at 20000
        /// Hz in the constructor. Both bounds feed every numeric up-down range and the trackbar
        /// mapping.
        /// </summary>
        private readonly float _maxSupportedFrequencyInHz;
        /// <summary>
        /// Client height taken from the designer layout before any resizing. UpdateFormHeight uses
        /// it as the full height, which shows the sweep group box.
        /// </summary>
        private readonly int _maximiseFormHeight;

        #endregion // Initialize by constructor

        #region Normal fields

        private System.ComponentModel.IContainer components;
        private NumericUpDown _correctionFactorNumericUpDown;
        private Label _correctionFactorLabel;
        private TrackBar _frequencyTrackBar;
        private ImageList mutedIconsImageList;
        private ComboBox vibrationComboBox;
        private GroupBox frequencySweepGroupBox;
        private Button sweepUpButton;
        private Button sweepDownButton;
        private ChangeConfirmingNumericUpDown endFrequencyNumericUpDown;
        private Label endFrequencyLabel;
        private ChangeConfirmingNumericUpDown startFrequencyNumericUpDown;
        private Label startFrequencyLabel;
        private Button pauseSweepButton;
        private NumericUpDown sweepTimeNumericUpDown;
        private Label label1;
        private Button resumeSweepButton;
        private Panel frequencyAndWaveformPanel;
        private NumericUpDown frequencyNumericUpDown;
        private Label frequencyLabel;
        private CheckBox sweepModeCheckBox;
        private Button muteButton;
        /// <summary>
        /// Set while a handler writes to the frequency numeric box.
        /// FrequencyNumericUpDown_ValueChanged then ignores the event this causes, instead of
        /// pushing the frequency back to the trackbar and the generator.
        /// </summary>
        private bool _frequencyToControlbarUpdatingFlag = false;
        /// <summary>
        /// Set while a handler writes to the trackbar, so FrequencyTrackBar_ValueChanged ignores
        /// the event this causes. OnFunctionGeneratorFrequencyChanged sets both flags at once.
        /// </summary>
        private bool _controlbarToFrequecyUpdatingFlag = false;
        /// <summary>
        /// True while a mouse button is held down on the trackbar. During a drag, generator
        /// frequency events are not copied into the controls.
        /// </summary>
        private bool _mouseDownOnTrackbarFlag = false;
        /// <summary>
        /// Cleared only while BuildVibrationsList refills the combo box. While it is cleared,
        /// VibrationComboBox_SelectedIndexChanged ignores the selection changes the rebuild causes.
        /// </summary>
        private bool _firstBuildFlag = true;
        /// <summary>
        /// Backing field of FrequencyControlsEnabled. It is true when the fixed frequency source is
        /// selected, and it also decides the form height and whether the sweep and frequency
        /// controls are enabled.
        /// </summary>
        private bool _refreshControlsFromOutsideFlag = true;
        private bool _correctionFactorVisible = true;
        /// <summary>
        /// Copy of the sweep bounds and duration taken by CacheSweepParams. ResumeSweep and the
        /// reversal at the end of each leg read these fields, not the live boxes. While a sweep
        /// runs or is paused, the ValueChanged handlers of the start, end and sweep time boxes
        /// update one field each.
        /// </summary>
        private float _sweepStartFrequency = 0f;
        private float _sweepEndFrequency = 0f;
        private double _sweepDurationInSeconds = 0.0;
        /// <summary>
        /// Direction of the current or most recent sweep leg. It is read when a leg completes to
        /// decide which way the next leg goes.
        /// </summary>
        private SweepDirection _sweepDirection = SweepDirection.Up;
        /// <summary>
        /// Written only through the SweepState property, which refreshes the button enabled states
        /// when the value changes.
        /// </summary>
        private SweepState _sweepState;
        private Label minimumFrequencyLabel;
        private Label maximumFrequencyLabel;
        private ComboBox comboBox1;
        private TableLayoutPanel _outOfFrequencyRangeTableLayoutPanel;
        private Label waveTypeLabel;
        private Label sourceLabel;
        private Label _frequencyOutOfRangePanel;

        #endregion Normal fields

        #endregion // Fields

        #region Construction

        public FunctionGeneratorForm(FunctionGenerator functionGenerator, VibrationController vibrationController)
        {
            // The designer layout must exist first: the height captured next and every control
            // used below come from it.
            InitializeComponent();
            this._functionGenerator = functionGenerator;
            this._vibrationController = vibrationController;
            this._maximiseFormHeight = this.ClientHeight;
            // These four handlers are removed in FunctionGeneratorForm_FormClosing when the close
            // reason is not a user close.
            this._functionGenerator.SweepComplete += ProcessFunctionGeneratorSweepComplete;
            this._functionGenerator.FrequencyReadyForUiUpdate += OnFunctionGeneratorFrequencyChanged;
            this._functionGenerator.MutedStateChanged += ProcessFunctionGeneratorMutedStateChanged;
            this._vibrationController.Changed += ProcessVibrationControllerStateChanged;

            this.Icon = AppResources.GetIcon("MainFormIcon");

            this._minSupportedFrequencyInHz = FunctionGenerator.MinSupportedFrequencyInHz;
            this._maxSupportedFrequencyInHz = Math.Min(
                this._functionGenerator.MaxSupportedFrequencyInHz,
                20000.0f); // 20KHz
            // The generator's allowed range is set to the same bounds the controls use.
            this._functionGenerator.MinAllowedFrequencyInHz = this._minSupportedFrequencyInHz;
            this._functionGenerator.MaxAllowedFrequencyInHz = this._maxSupportedFrequencyInHz;

            this.CreateFrequencyNumericUpDownRangeValidators(
                this.frequencyNumericUpDown,
                this.startFrequencyNumericUpDown,
                this.endFrequencyNumericUpDown);

            // Keeps the start box's ceiling 0.01 below the end box's ceiling. That is one step at
            // the two decimal places both boxes show, so the start can never reach the highest
            // possible end.
            this.startFrequencyNumericUpDown.Maximum = this.endFrequencyNumericUpDown.Maximum - 0.01M;

            // The sweep starts out spanning the whole supported range.
            this.startFrequencyNumericUpDown.SetValue((decimal)this._minSupportedFrequencyInHz);
            this.endFrequencyNumericUpDown.SetValue((decimal)this._maxSupportedFrequencyInHz);

            // Replaces the designer's trackbar range with 1000 linear steps.
            // TrackbarValueToFrequency and FrequencyToTrackBarValue convert between these steps
            // and hertz. Setting TickFrequency to the maximum leaves ticks only at the two ends.
            this._frequencyTrackBar.Minimum = 0;
            this._frequencyTrackBar.Maximum = 1000;
            this._frequencyTrackBar.TickFrequency = this._frequencyTrackBar.Maximum;

            // The minimum and maximum labels are shown only when the supported range is exactly 0
            // to 20000 Hz.
            bool showMinMaxFrequencyLabels =
                this._maxSupportedFrequencyInHz == 20000.0f &&
                this._minSupportedFrequencyInHz == 0.0f;

            this.minimumFrequencyLabel.Visible = showMinMaxFrequencyLabels;
            this.maximumFrequencyLabel.Visible = showMinMaxFrequencyLabels;

            // The first waveform entry is selected before UpdateWaveform reads it, so the
            // generator starts with a sine wave.
            this.comboBox1.SelectedIndex = 0;

            this.UpdateWaveform();
            this.MuteButton_BuildImage();
            // The list must be built before index 0, the fixed frequency entry, can be selected.
            // RefreshVibrationState then reads that selection, keeps the frequency controls
            // enabled and sends the trackbar frequency to the generator.
            this.BuildVibrationComboBoxItems();

            this.vibrationComboBox.SelectedIndex = 0;
            this.RefreshVibrationState();
            // Sends the designer's correction factor value to the generator. The correction factor
            // controls are then shown or hidden depending on whether a vibration drives the
            // generator.
            this.ApplyCorrectionFactor();
            this.RefreshCorrectionFactorUiState();

            // The height is set last, once the sweep mode checkbox and the frequency control state
            // are final.
            this.UpdateFormHeight();
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Shows or hides the red out-of-range message. Only a real change has any effect: the
        /// panel is brought in front of the controls it overlaps and the form height is applied
        /// again.
        /// </summary>
        public bool FrequencyOutOfRangeMessageVisible
        {
            get => this._outOfFrequencyRangeTableLayoutPanel.Visible;
            set
            {
                bool updateFormHeightRequired = false;

                if (this._outOfFrequencyRangeTableLayoutPanel.Visible != value)
                {
                    updateFormHeightRequired = true;
                    this._outOfFrequencyRangeTableLayoutPanel.BringToFront();
                    this._outOfFrequencyRangeTableLayoutPanel.Visible = value;
                }

                if (updateFormHeightRequired)
                {
                    this.UpdateFormHeight();
                }
            }
        }

        /// <summary>
        /// Shows or hides the correction factor label and box. The frequency panel is then moved to
        /// start just right of whichever of the two reaches further, or right of the vibration
        /// combo box when they are hidden, and stretched to the right edge of the client area.
        /// </summary>
        public bool CorrectionFactorVisible
        {
            get => this._correctionFactorVisible;
            set
            {
                this._correctionFactorVisible = value;

                this._correctionFactorLabel.Visible = value;
                this._correctionFactorNumericUpDown.Visible = value;

                if (value)
                {
                    this.frequencyAndWaveformPanel.Left =
                        Math.Max(this._correctionFactorNumericUpDown.Right, this._correctionFactorLabel.Right);
                }
                else
                {
                    this.frequencyAndWaveformPanel.Left = this.vibrationComboBox.Right;
                }

                this.frequencyAndWaveformPanel.Width = this.ClientSize.Width - this.frequencyAndWaveformPanel.Left;
            }
        }

        /// <summary>
        /// Reads and writes only the height of the client area and keeps its width.
        /// </summary>
        public int ClientHeight
        {
            get => this.ClientSize.Height;
            set => this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, value);
        }

        /// <summary>
        /// True while the fixed frequency source is selected. RefreshVibrationState turns it off
        /// when a vibration is chosen; turning it off first pauses a running sweep, then updates
        /// the control enabled states and the form height.
        /// </summary>
        private bool FrequencyControlsEnabled
        {
            get => this._refreshControlsFromOutsideFlag;
            set
            {
                if (this._refreshControlsFromOutsideFlag != value)
                {
                    this._refreshControlsFromOutsideFlag = value;

                    if (!value)
                    {
                        this.Mute();
                    }

                    this.ApplyEnabledStateToMainControls();
                    this.UpdateFormHeight();
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Chooses one of three heights and cuts off everything below it. Sweep mode checked gives
        /// the full designer height; unchecked gives the top of the sweep group box. When a
        /// vibration is selected, the height is the top of the sweep mode checkbox, which hides the
        /// checkbox as well.
        /// </summary>
        public void UpdateFormHeight()
        {
            int formHeight;
            if (this._refreshControlsFromOutsideFlag)
            {
                formHeight = this.sweepModeCheckBox.Checked
                    ? this._maximiseFormHeight
                    : this.frequencySweepGroupBox.Top;
            }
            else
            {
                formHeight = this.sweepModeCheckBox.Top;
            }

            this.ClientHeight = formHeight;
        }

        /// <summary>
        /// Raised by the vibration controller. It rebuilds the source list so the list matches the
        /// vibrations that are currently enabled.
        /// </summary>
        private void ProcessVibrationControllerStateChanged(object sender, EventArgs e)
        {
            this.BuildVibrationsList();
        }


        /// <summary>
        /// Remembers the selected vibration, refills the combo box and selects that vibration
        /// again. The flag is lowered meanwhile so the selection changes in between are ignored.
        /// The finally block restores the flag and runs the selection handler once, so the
        /// generator and layout refresh a single time even if the rebuild throws.
        /// </summary>
        private void BuildVibrationsList()
        {
            this._firstBuildFlag = false;
            try
            {
                Vibration currentVibration = (Vibration)this.vibrationComboBox.SelectedValue;

                this.BuildVibrationComboBoxItems();
                this.SelectVibration(currentVibration);
            }
            finally
            {
                this._firstBuildFlag = true;
                this.VibrationComboBox_SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The first item is always the fixed frequency entry with a null vibration, followed by
        /// each enabled vibration labelled with its Tag. DisplayMember and ValueMember name
        /// properties of VibrationComboBoxItem, so SelectedValue returns the item's Vibration,
        /// which is null for fixed frequency. These strings must match those property names;
        /// renaming a property breaks the binding without any compile error.
        /// </summary>
        private void BuildVibrationComboBoxItems()
        {
            List<VibrationComboBoxItem> vibrations = new List<VibrationComboBoxItem>
            {
                new VibrationComboBoxItem(Resources.FunctionGeneratorFixedFrequency, null)
            };

            List<Vibration> enabledVibrations = this._vibrationController.EnabledVibrations().ToList();
            foreach (Vibration thisVibration in enabledVibrations)
            {
                vibrations.Add(new VibrationComboBoxItem(thisVibration.Tag, thisVibration));
            }

            this.vibrationComboBox.DisplayMember = ("DisplayText");
            this.vibrationComboBox.ValueMember = "Vibration";
            this.vibrationComboBox.DataSource = new BindingSource(vibrations, string.Empty);
        }

        /// <summary>
        /// Looks for the item whose Vibration compares equal with ==; passing null matches the
        /// fixed frequency entry at index 0. If the vibration is no longer in the enabled list, the
        /// fixed frequency entry is selected and the generator is muted.
        /// </summary>
        private void SelectVibration(Vibration vibrationToSelect)
        {
            int indexOfVibrationToSelect = -1;
            for (int index = 0; index < this.vibrationComboBox.Items.Count; index++)
            {
                if (((VibrationComboBoxItem)this.vibrationComboBox.Items[index]).Vibration == vibrationToSelect)
                {
                    indexOfVibrationToSelect = index;
                    break;
                }
            }

            if (indexOfVibrationToSelect == (-1))
            {
                indexOfVibrationToSelect = 0;
                this._functionGenerator.Muted = true;
            }

            this.vibrationComboBox.SelectedIndex = indexOfVibrationToSelect;
        }

        private void ProcessFunctionGeneratorMutedStateChanged(Object sender, EventArgs e)
        {
            this.MuteButton_BuildImage();
        }

        /// <summary>
        /// Gives each box the supported frequency bounds as its Minimum and Maximum.
        /// </summary>
        private void CreateFrequencyNumericUpDownRangeValidators(params NumericUpDown[] numericUpDowns)
        {
            foreach (NumericUpDown thisNumericUpDown in numericUpDowns)
            {
                thisNumericUpDown.Minimum = (decimal)this._minSupportedFrequencyInHz;
                thisNumericUpDown.Maximum = (decimal)this._maxSupportedFrequencyInHz;
            }
        }

        /// <summary>
        /// A user close only hides the form and cancels the close, so the same instance can be
        /// shown again with its state intact. Any other close reason removes the four handlers
        /// added in the constructor, so the generator and controller no longer hold a reference to
        /// this form.
        /// </summary>
        private void FunctionGeneratorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                e.Cancel = true;
            }
            else
            {
                this._functionGenerator.SweepComplete -= ProcessFunctionGeneratorSweepComplete;
                this._functionGenerator.FrequencyReadyForUiUpdate -= OnFunctionGeneratorFrequencyChanged;
                this._functionGenerator.MutedStateChanged -= ProcessFunctionGeneratorMutedStateChanged;
                this._vibrationController.Changed -= ProcessVibrationControllerStateChanged;
            }

        }

        /// <summary>
        /// Toggles the generator's Muted flag. The button image is not set here; it follows through
        /// the MutedStateChanged event.
        /// </summary>
        private void muteButton_Click(object sender, EventArgs e)
        {
            this._functionGenerator.Muted = !this._functionGenerator.Muted;
        }

        /// <summary>
        /// Index 1 is used while the generator is muted and index 0 otherwise.
        /// </summary>
        private void MuteButton_BuildImage()
        {
            this.muteButton.ImageIndex = this._functionGenerator.Muted
                ? 1
                : 0;
        }

        /// <summary>
        /// Called when this form becomes visible.
        /// </summary>
        private void FunctionGeneratorForm_Shown(object sender, EventArgs e)
        {
            this.ApplyEnabledStateToMainControls();
        }

        /// <summary>
        /// Hiding the form pauses any running sweep, so SweepState becomes SweepPaused before the
        /// generator is muted and deactivated.
        /// </summary>
        private void FunctionGeneratorForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
            {
                this.Mute();

                // Kill function generation completely.
                // We don't want any audio in the "UI by itself" state.

                this._functionGenerator.Muted = true;
                this._functionGenerator.Active = false;
            }
        }

        /// <summary>
        /// Pausing is done by Mute. The SweepState setter then enables the resume button and
        /// disables this one.
        /// </summary>
        private void PauseSweepButton_Click(object sender, EventArgs e)
        {
            this.Mute();
        }

        /// <summary>
        /// Acts only while a sweep is in progress: it stops the generator's sweep and marks the
        /// state as paused. It leaves the generator's Muted flag untouched. Many handlers call it
        /// just to halt a sweep before they change the frequency or the sweep parameters.
        /// </summary>
        private void Mute()
        {
            if (this.SweepState == SweepState.SweepInProgress)
            {
                this._functionGenerator.StopSweep();
                this.SweepState = SweepState.SweepPaused;
            }
        }

        /// <summary>
        /// Linear map from trackbar steps to hertz. With a 0 to 20000 Hz range and steps 0 to 1000,
        /// step 250 gives 250 * 20000 / 1000 + 0 = 5000 Hz.
        /// </summary>
        private float TrackbarValueToFrequency(int trackbarValue)
        {
            float frequencyRange = this._maxSupportedFrequencyInHz - this._minSupportedFrequencyInHz;
            float trackbarValueRange = this._frequencyTrackBar.Maximum - this._frequencyTrackBar.Minimum;
            return ((float)trackbarValue - this._frequencyTrackBar.Minimum)
                * frequencyRange
                / trackbarValueRange
                + this._minSupportedFrequencyInHz;
        }

        /// <summary>
        /// Inverse of TrackbarValueToFrequency, rounded down. With the same range, 5012.3 Hz gives
        /// 250.6, floored to step 250, so the trackbar can sit slightly below the exact frequency.
        /// Frequencies outside the range give steps outside 0 to 1000, which
        /// SetFrequencyControlbarValueToFrequency clamps.
        /// </summary>
        private int FrequencyToTrackBarValue(float frequency)
        {
            float frequencyRange = this._maxSupportedFrequencyInHz - this._minSupportedFrequencyInHz;
            float trackbarValueRange = this._frequencyTrackBar.Maximum - this._frequencyTrackBar.Minimum;
            return (int)Math.Floor((frequency - this._minSupportedFrequencyInHz) / frequencyRange * trackbarValueRange + this._frequencyTrackBar.Minimum);
        }

        /// <summary>
        /// The clamp is needed because NumericUpDown.Value throws when it is set outside Minimum
        /// and Maximum.
        /// </summary>
        private void SetFrequencyNumericUpDownValueToFrequency(decimal frequency)
        {
            // Clamp if needed
            frequency = Math.Min(frequency, this.frequencyNumericUpDown.Maximum);
            frequency = Math.Max(frequency, this.frequencyNumericUpDown.Minimum);

            this.frequencyNumericUpDown.Value = frequency;
        }

        /// <summary>
        /// The argument is a trackbar step, not hertz. The clamp avoids the exception
        /// TrackBar.Value throws outside its range.
        /// </summary>
        private void SetFrequencyControlbarValueToFrequency(int frequency)
        {
            // Clamp if needed
            frequency = Math.Min(frequency, this._frequencyTrackBar.Maximum);
            frequency = Math.Max(frequency, this._frequencyTrackBar.Minimum);

            this._frequencyTrackBar.Value = frequency;
        }

        /// <summary>
        /// Copies a frequency reported by the generator into both controls. While the user drags
        /// the trackbar or the numeric box has focus, nothing is copied and the out-of-range
        /// message is hidden. Otherwise both suppression flags are raised so the two ValueChanged
        /// handlers neither send the frequency back to the generator nor pause a sweep; the finally
        /// block lowers them even if an update throws.
        /// </summary>
        private void OnFunctionGeneratorFrequencyChanged(object sender, FrequencyChangeEventArgs e)
        {
            if (this._mouseDownOnTrackbarFlag || this.frequencyNumericUpDown.Focused)
            {
                // Don't update to avoid creating a feedback loop with floating point rounding errors.
                // This isn't pretty. 
                this.FrequencyOutOfRangeMessageVisible = false;
                return;
            }

            this.FrequencyOutOfRangeMessageVisible = e.FrequencyIsOutOfRange;
            this._frequencyToControlbarUpdatingFlag = true;
            this._controlbarToFrequecyUpdatingFlag = true;
            try
            {
                // Update other controls
                this.SetFrequencyNumericUpDownValueToFrequency((decimal)e.NewFrequency);
                int valueForTrackbar = FrequencyToTrackBarValue(e.NewFrequency);
                this.SetFrequencyControlbarValueToFrequency(valueForTrackbar);
            }
            finally
            {
                this._frequencyToControlbarUpdatingFlag = false;
                this._controlbarToFrequecyUpdatingFlag = false;
            }
        }

        /// <summary>
        /// Moving the trackbar updates the numeric box with that box's handler suppressed, pauses
        /// any running sweep and sets the generator to the mapped frequency. It is skipped while
        /// the frequency is being written into the trackbar from elsewhere.
        /// </summary>
        private void FrequencyTrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (!this._controlbarToFrequecyUpdatingFlag)
            {
                this._frequencyToControlbarUpdatingFlag = true;
                try
                {
                    // Update shown frequency
                    float trackbarFrequency = TrackbarValueToFrequency(this._frequencyTrackBar.Value);
                    this.SetFrequencyNumericUpDownValueToFrequency((decimal)trackbarFrequency);

                    // Update actual frequency
                    this.Mute();
                    this._functionGenerator.FrequencyInHz = trackbarFrequency;
                }
                finally
                {
                    this._frequencyToControlbarUpdatingFlag = false;
                }
            }
        }

        /// <summary>
        /// Counterpart of FrequencyTrackBar_ValueChanged for the numeric box. It moves the trackbar
        /// with the trackbar's handler suppressed, pauses any sweep and sends the typed frequency
        /// to the generator.
        /// </summary>
        private void FrequencyNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (!this._frequencyToControlbarUpdatingFlag)
            {
                this._controlbarToFrequecyUpdatingFlag = true;
                try
                {
                    // Update shown frequency
                    float newFrequency = (float)this.frequencyNumericUpDown.Value;
                    int valueForTrackbar = FrequencyToTrackBarValue(newFrequency);
                    this.SetFrequencyControlbarValueToFrequency(valueForTrackbar);

                    // Update actual frequency
                    this.Mute();
                    this._functionGenerator.FrequencyInHz = newFrequency;
                }
                finally
                {
                    this._controlbarToFrequecyUpdatingFlag = false;
                }
            }
        }

        /// <summary>
        /// While the button is held, OnFunctionGeneratorFrequencyChanged cannot overwrite the
        /// controls in the middle of a drag.
        /// </summary>
        private void FrequencyTrackBar_MouseDown(object sender, MouseEventArgs e)
        {
            this._mouseDownOnTrackbarFlag = true;
        }

        private void FrequencyTrackBar_MouseUp(object sender, MouseEventArgs e)
        {
            this._mouseDownOnTrackbarFlag = false;
        }

        /// <summary>
        /// Called when the combo box's index changes.
        /// </summary> 
        private void WaveFormComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateWaveform();
        }

        /// <summary>
        /// Index 1 selects a square wave. Any other index, including -1 for no selection, gives a
        /// sine wave.
        /// </summary>
        private void UpdateWaveform()
        {
            this._functionGenerator.Waveform = this.comboBox1.SelectedIndex == 1
                ? Waveform.Square
                : Waveform.Sine;
        }

        /// <summary>
        /// Copies the live start, end and duration into the sweep fields. It runs on every sweep
        /// button press, so each press picks up whatever values the user has entered.
        /// </summary>
        private void CacheSweepParams()
        {
            this._sweepStartFrequency = this.StartFrequency;
            this._sweepEndFrequency = this.EndFrequency;
            this._sweepDurationInSeconds = this.SweepTime;
        }

        /// <summary>
        /// Starts or continues an upward sweep. It continues upward from the current frequency,
        /// with a proportional remaining time, when no sweep is running or one is running downward,
        /// and the frequency lies from the start up to but not including the end. Otherwise it
        /// jumps to the start and runs the full duration. So pressing up during an upward sweep
        /// restarts it, and a frequency already at the end also restarts from the start.
        /// </summary>
        private void SweepUp()
        {
            // First things first. We need to consider whether the user has changed the
            // sweep parameters etc. We also need to consider whether a sweep is
            // in progress, and whether direction is about to reverse or not.

            bool sweepInProgress = this._sweepState == SweepState.SweepInProgress;
            bool sweepJustPaused = !sweepInProgress;
            bool sweepDirectionGoingToReverse = sweepInProgress && this._sweepDirection != SweepDirection.Up;

            // Note: reading and caching both state and values.
            this.CacheSweepParams();
            this._sweepDirection = SweepDirection.Up;

            float currentFrequency = this._functionGenerator.FrequencyInHz;
            bool isWithinSweepRange = currentFrequency >= this.StartFrequency
                && currentFrequency < this.EndFrequency;

            if ((sweepJustPaused || sweepDirectionGoingToReverse) && isWithinSweepRange)
            {
                this.ResumeSweep();
            }
            else
            {
                this.SweepFromStartFrequencyToEnd();
            }
        }

        /// <summary>
        /// Uses the live box values, which equal the copy CacheSweepParams has just made, and marks
        /// the sweep as in progress.
        /// </summary>
        private void SweepFromStartFrequencyToEnd()
        {
            this._functionGenerator.FrequencyInHz = this.StartFrequency;
            this._functionGenerator.StartSweepFromCurrentFrequency(
                this.EndFrequency,
                TimeSpan.FromSeconds(this.SweepTime));
            this.SweepState = SweepState.SweepInProgress;
        }

        /// <summary>
        /// Used only when a downward leg completes. It first sets the generator to the cached start
        /// frequency, then sweeps up to the cached end over the full cached duration. SweepState is
        /// left unchanged, still in progress.
        /// </summary>
        private void SweepFromCurrentFrequencyToEnd()
        {
            this._sweepDirection = SweepDirection.Up;
            this._functionGenerator.FrequencyInHz = this._sweepStartFrequency;
            this._functionGenerator.StartSweepFromCurrentFrequency(
                this._sweepEndFrequency,
                TimeSpan.FromSeconds(this._sweepDurationInSeconds));
        }

        /// <summary>
        /// Counterpart of SweepUp for the downward direction. Here the frequency must be above the
        /// start and at most the end, so a frequency sitting exactly at the start restarts from the
        /// end.
        /// </summary>
        private void SweepDown()
        {
            // First things first. We need to consider whether the user has changed the
            // sweep parameters etc. We also need to consider whether a sweep is
            // in progress, and whether direction is about to reverse or not.

            bool sweepInProgress = this._sweepState == SweepState.SweepInProgress;
            bool sweepJustPaused = !sweepInProgress;
            bool sweepDirectionGoingToReverse = sweepInProgress && this._sweepDirection != SweepDirection.Down;

            // Note: reading and caching both state and values.
            this.CacheSweepParams();
            this._sweepDirection = SweepDirection.Down;

            float currentFrequency = this._functionGenerator.FrequencyInHz;
            bool isWithinSweepRange = currentFrequency > this.StartFrequency
                && currentFrequency <= this.EndFrequency;

            if ((sweepJustPaused || sweepDirectionGoingToReverse) && isWithinSweepRange)
            {
                this.ResumeSweep();
            }
            else
            {
                this.SweepFromEndFrequencyToStart();
            }
        }

        /// <summary>
        /// Jumps to the end frequency and sweeps down to the start over the full sweep time.
        /// </summary>
        private void SweepFromEndFrequencyToStart()
        {
            this._functionGenerator.FrequencyInHz = this.EndFrequency;
            this._functionGenerator.StartSweepFromCurrentFrequency(
                this.StartFrequency,
                TimeSpan.FromSeconds(this.SweepTime));
            this.SweepState = SweepState.SweepInProgress;
        }

        /// <summary>
        /// Used only when an upward leg completes. It sets the generator to the cached end
        /// frequency, then sweeps down to the cached start over the full cached duration.
        /// </summary>
        private void SweepFromCurrentFrequencyToStart()
        {
            this._sweepDirection = SweepDirection.Down;
            this._functionGenerator.FrequencyInHz = this._sweepEndFrequency;
            this._functionGenerator.StartSweepFromCurrentFrequency(
                this._sweepStartFrequency,
                TimeSpan.FromSeconds(this._sweepDurationInSeconds));
        }

        private void resumeSweepButton_Click(object sender, EventArgs e)
        {
            this.ResumeSweep();
        }

        /// <summary>
        /// Continues the cached sweep from the generator's frequency, clamped into the cached
        /// range, with the time scaled by the part of the range still to cover. Example: a 100 to
        /// 1100 Hz, 60 s sweep at 350 Hz. Going up, 250 / 1000 = 0.25 is done, so 45 s remain to
        /// reach 1100 Hz. Going down, the proportion becomes 0.75, so 15 s remain to reach 100 Hz.
        /// </summary>
        private void ResumeSweep()
        {
            float currentFrequency = this._functionGenerator.FrequencyInHz;

            currentFrequency = this.RestrictFrequencyToSweepRange(currentFrequency);

            float totalSweepRange = this._sweepEndFrequency - this._sweepStartFrequency;
            float sweepRangeCompleted = currentFrequency - this._sweepStartFrequency;
            float proportionOfSweepAlreadyCompleted = sweepRangeCompleted / totalSweepRange;
            if (this._sweepDirection == SweepDirection.Down)
            {
                proportionOfSweepAlreadyCompleted = 1.0f - proportionOfSweepAlreadyCompleted;
            }
            double durationOfSweepAlreadyCompleted = this._sweepDurationInSeconds * proportionOfSweepAlreadyCompleted;
            double remainingDuration = this._sweepDurationInSeconds - durationOfSweepAlreadyCompleted;

            this._functionGenerator.FrequencyInHz = currentFrequency;

            if (this._sweepDirection == SweepDirection.Up)
            {
                this._functionGenerator.StartSweepFromCurrentFrequency(this._sweepEndFrequency, TimeSpan.FromSeconds(remainingDuration));
            }
            else
            {
                this._functionGenerator.StartSweepFromCurrentFrequency(this._sweepStartFrequency, TimeSpan.FromSeconds(remainingDuration));
            }

            this.SweepState = SweepState.SweepInProgress;
        }

        /// <summary>
        /// Clamps to the cached bounds, lower bound first. When the start is below the end, the
        /// result lies between them.
        /// </summary>
        private float RestrictFrequencyToSweepRange(float frequency)
        {
            frequency = Math.Max(frequency, this._sweepStartFrequency);
            frequency = Math.Min(frequency, this._sweepEndFrequency);
            return frequency;
        }

        /// <summary>
        /// Keeps the sweep running back and forth: each finished leg starts a full-length leg in
        /// the opposite direction, using the cached bounds.
        /// </summary>
        private void ProcessFunctionGeneratorSweepComplete(object sender, EventArgs e)
        {
            if (this._sweepDirection == SweepDirection.Up)
            {
                this.SweepFromCurrentFrequencyToStart();
            }
            else
            {
                this.SweepFromCurrentFrequencyToEnd();
            }
        }

        /// <summary>
        /// Sweep up and down depend on the frequency control flag alone. Pause and resume also
        /// depend on SweepState, so at most one of them is enabled at a time. A SweepState value
        /// outside the three handled cases throws.
        /// </summary>
        private void ApplyEnabledStateToMainControls()
        {
            // Up/down is active whenever this is enabled
            this.sweepUpButton.Enabled = this._refreshControlsFromOutsideFlag;
            this.sweepDownButton.Enabled = this._refreshControlsFromOutsideFlag;

            // Others are stateful
            switch (this.SweepState)
            {
                case SweepState.NoSweepStarted:
                    this.pauseSweepButton.Enabled = false;
                    this.resumeSweepButton.Enabled = false;
                    break;

                case SweepState.SweepInProgress:
                    this.pauseSweepButton.Enabled = this._refreshControlsFromOutsideFlag;
                    this.resumeSweepButton.Enabled = false;
                    break;

                case SweepState.SweepPaused:
                    this.pauseSweepButton.Enabled = false;
                    this.resumeSweepButton.Enabled = this._refreshControlsFromOutsideFlag;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("value", this.SweepState, null);
            }

            // Other controls
            this.frequencyNumericUpDown.Enabled = this._refreshControlsFromOutsideFlag;
            this._frequencyTrackBar.Enabled = this._refreshControlsFromOutsideFlag;
            this.frequencySweepGroupBox.Enabled = this._refreshControlsFromOutsideFlag;
            this.startFrequencyNumericUpDown.Enabled = this._refreshControlsFromOutsideFlag;
            this.endFrequencyNumericUpDown.Enabled = this._refreshControlsFromOutsideFlag;
            this.sweepTimeNumericUpDown.Enabled = this._refreshControlsFromOutsideFlag;
        }

        private void SweepUpButton_Click(object sender, EventArgs e)
        {
            // User wants to generate audio
            this._functionGenerator.Muted = false;

            this.SweepUp();
        }

        private void SweepDownButton_Click(object sender, EventArgs e)
        {
            // User wants to generate audio
            this._functionGenerator.Muted = false;

            this.SweepDown();
        }

        /// <summary>
        /// Changing the start while a sweep runs or is paused first pauses it, then stores the new
        /// start in the cached bounds. The sweep resumes only if it was running, and ResumeSweep
        /// then clamps the current frequency into the new range. With no sweep started, the new
        /// value is only used at the next sweep button press.
        /// </summary>
        private void StartFrequency_ValueChanged(object sender, EventArgs e)
        {
            this.ApplyEnabledStateToMainControls();

            bool sweepInProgress = this._sweepState == SweepState.SweepInProgress;
            bool sweepJustPaused = this._sweepState == SweepState.SweepPaused; // Note: treat pausing as though the sweep is still in progress

            if (sweepInProgress || sweepJustPaused)
            {
                // Stop the afore-mentioned sweep
                this.Mute();
                this._sweepStartFrequency = this.StartFrequency;
                if (!sweepJustPaused)
                {
                    this.ResumeSweep();
                }
            }
        }

        /// <summary>
        /// Same handling as StartFrequency_ValueChanged, applied to the end bound.
        /// </summary>
        private void EndFrequency_ValueChanged(object sender, EventArgs e)
        {
            this.ApplyEnabledStateToMainControls();

            bool sweepInProgress = this._sweepState == SweepState.SweepInProgress;
            bool sweepJustPaused = this._sweepState == SweepState.SweepPaused; // Note: treat pausing as though the sweep is still in progress

            if (sweepInProgress || sweepJustPaused)
            {
                // Stop the afore-mentioned sweep
                this.Mute();
                this._sweepEndFrequency = this.EndFrequency;
                if (!sweepJustPaused)
                {
                    this.ResumeSweep();
                }
            }
        }

        /// <summary>
        /// Unchecking sweep mode hides the sweep group and pauses a running sweep.
        /// </summary>
        private void SweepModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateFormHeight();

            if (!this.sweepModeCheckBox.Checked)
            {
                this.Mute();
            }
        }

        /// <summary>
        /// A new sweep time replaces the cached duration. A running sweep is paused and resumed, so
        /// its remaining time is worked out again from the new duration.
        /// </summary>
        private void SweepTimeNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            bool sweepInProgress = this._sweepState == SweepState.SweepInProgress;
            bool sweepJustPaused = this._sweepState == SweepState.SweepPaused; // Note: treat pausing as though the sweep is still in progress

            if (sweepInProgress || sweepJustPaused)
            {
                this.Mute();
                this._sweepDurationInSeconds = this.SweepTime;
                if (!sweepJustPaused)
                {
                    this.ResumeSweep();
                }
            }
        }

        /// <summary>
        /// Rejects a user change that would make the start equal to or above the end. This keeps
        /// the start strictly below the end, so the range ResumeSweep divides by stays positive.
        /// </summary>
        private void StartFrequencyNumericUpDown_UserValueChangeConfirmation(object sender, ChangeConfirmingNumericUpDownCancelEventArgs e)
        {
            // Don't let the user do it
            e.Cancel = e.ChangingToValue >= this.endFrequencyNumericUpDown.Value;
        }


        /// <summary>
        /// Rejects a user change that would make the end equal to or below the start.
        /// </summary>
        private void endFrequencyNumericUpDown_UserValueChangeConfirmation(object sender, ChangeConfirmingNumericUpDownCancelEventArgs e)
        {
            // Don't let the user do it
            e.Cancel = e.ChangingToValue <= this.startFrequencyNumericUpDown.Value;
        }

        /// <summary>
        /// Ignored while BuildVibrationsList rebuilds the list. Otherwise it applies the selected
        /// source, the correction factor visibility and the form height.
        /// </summary>
        private void VibrationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._firstBuildFlag)
            {
                this.RefreshVibrationState();
                this.RefreshCorrectionFactorUiState();
                this.UpdateFormHeight();
            }
        }

        /// <summary>
        /// SelectedValue is null for the fixed frequency entry. In that case the trackbar handler
        /// is run again so the generator receives the trackbar's frequency, which also pauses any
        /// running sweep. The frequency controls are updated before the generator's Vibration is
        /// assigned.
        /// </summary>
        private void RefreshVibrationState()
        {
            Vibration selectedVibration = (Vibration)this.vibrationComboBox.SelectedValue;
            bool fixedFrequencySelected = selectedVibration == null;

            this.FrequencyControlsEnabled = fixedFrequencySelected;
            this._functionGenerator.Vibration = selectedVibration;

            if (fixedFrequencySelected)
            {
                this.FrequencyTrackBar_ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The correction factor controls are shown only while the generator has a vibration set.
        /// </summary>
        private void RefreshCorrectionFactorUiState() => this.CorrectionFactorVisible = this._functionGenerator.Vibration != null;

        private void CorrectionFactorNumericUpDown_ValueChanged(object sender, EventArgs e)
            => this.ApplyCorrectionFactor();

        /// <summary>
        /// Converts the decimal box value to float for the generator. It runs at construction and
        /// on every edit of the box.
        /// </summary>
        private void ApplyCorrectionFactor()
            => this._functionGenerator.VibrationCorrectionFactor = (float)this._correctionFactorNumericUpDown.Value;

        /// <summary>
        /// Live values of the sweep boxes, as opposed to the cached _sweep fields.
        /// </summary>
        private double SweepTime { get => (double)this.sweepTimeNumericUpDown.Value; }

        private float EndFrequency { get => (float)this.endFrequencyNumericUpDown.Value; }

        private float StartFrequency { get => (float)this.startFrequencyNumericUpDown.Value; }

        /// <summary>
        /// Setting the same state again does nothing; a real change refreshes the enabled states.
        /// </summary>
        private SweepState SweepState
        {
            get => this._sweepState;

            set
            {
                if (this._sweepState != value)
                {
                    this._sweepState = value;
                    this.ApplyEnabledStateToMainControls();
                }
            }
        }

        /// <summary>
        /// Disposing the designer container also disposes the image list, which was created inside
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <devdoc>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </devdoc>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionGeneratorForm));
            this._correctionFactorNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._correctionFactorLabel = new System.Windows.Forms.Label();
            this._frequencyTrackBar = new System.Windows.Forms.TrackBar();
            this.mutedIconsImageList = new System.Windows.Forms.ImageList(this.components);
            this.vibrationComboBox = new System.Windows.Forms.ComboBox();
            this.frequencySweepGroupBox = new System.Windows.Forms.GroupBox();
            this.resumeSweepButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.sweepTimeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.pauseSweepButton = new System.Windows.Forms.Button();
            this.endFrequencyLabel = new System.Windows.Forms.Label();
            this.endFrequencyNumericUpDown = new Velbebex.Common.Controls.ChangeConfirmingNumericUpDown();
            this.startFrequencyLabel = new System.Windows.Forms.Label();
            this.startFrequencyNumericUpDown = new Velbebex.Common.Controls.ChangeConfirmingNumericUpDown();
            this.sweepUpButton = new System.Windows.Forms.Button();
            this.sweepDownButton = new System.Windows.Forms.Button();
            this.frequencyAndWaveformPanel = new System.Windows.Forms.Panel();
            this.frequencyLabel = new System.Windows.Forms.Label();
            this.frequencyNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.sweepModeCheckBox = new System.Windows.Forms.CheckBox();
            this.muteButton = new System.Windows.Forms.Button();
            this.minimumFrequencyLabel = new System.Windows.Forms.Label();
            this.maximumFrequencyLabel = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.waveTypeLabel = new System.Windows.Forms.Label();
            this.sourceLabel = new System.Windows.Forms.Label();
            this._outOfFrequencyRangeTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._frequencyOutOfRangePanel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._correctionFactorNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._frequencyTrackBar)).BeginInit();
            this.frequencySweepGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sweepTimeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.endFrequencyNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.startFrequencyNumericUpDown)).BeginInit();
            this.frequencyAndWaveformPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.frequencyNumericUpDown)).BeginInit();
            this._outOfFrequencyRangeTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _correctionFactorNumericUpDown
            // 
            this._correctionFactorNumericUpDown.DecimalPlaces = 3;
            resources.ApplyResources(this._correctionFactorNumericUpDown, "CorrectionFactorNumericUpDown");
            this._correctionFactorNumericUpDown.Name = "CorrectionFactorNumericUpDown";
            this._correctionFactorNumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this._correctionFactorNumericUpDown.ValueChanged += new System.EventHandler(this.CorrectionFactorNumericUpDown_ValueChanged);
            // 
            // _correctionFactorLabel
            // 
            resources.ApplyResources(this._correctionFactorLabel, "CorrectionFactorLabel");
            this._correctionFactorLabel.Name = "CorrectionFactorLabel";
            // 
            // _frequencyTrackBar
            // 
            resources.ApplyResources(this._frequencyTrackBar, "FrequencyTrackBar");
            this._frequencyTrackBar.Maximum = 32000;
            this._frequencyTrackBar.Name = "FrequencyTrackBar";
            this._frequencyTrackBar.TickFrequency = 32000;
            this._frequencyTrackBar.ValueChanged += new System.EventHandler(this.FrequencyTrackBar_ValueChanged);
            this._frequencyTrackBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrequencyTrackBar_MouseDown);
            this._frequencyTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrequencyTrackBar_MouseUp);
            // 
            // mutedIconsImageList
            // 
            this.mutedIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.mutedIconsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.mutedIconsImageList.Images.SetKeyName(0, "1450729400_device-volume-loudspeaker-speaker-up-glyph.png");
            this.mutedIconsImageList.Images.SetKeyName(1, "1450729420_device-volume-loudspeaker-speaker-mute-glyph.png");
            // 
            // vibrationComboBox
            // 
            this.vibrationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.vibrationComboBox.FormattingEnabled = true;
            this.vibrationComboBox.Items.AddRange(new object[] {
            resources.GetString("VibrationComboBox.Items"),
            resources.GetString("VibrationComboBox.Items1"),
            resources.GetString("VibrationComboBox.Items2"),
            resources.GetString("VibrationComboBox.Items3")});
            resources.ApplyResources(this.vibrationComboBox, "VibrationComboBox");
            this.vibrationComboBox.Name = "VibrationComboBox";
            this.vibrationComboBox.SelectedIndexChanged += new System.EventHandler(this.VibrationComboBox_SelectedIndexChanged);
            // 
            // frequencySweepGroupBox
            // 
            resources.ApplyResources(this.frequencySweepGroupBox, "FrequencySweepGroupBox");
            this.frequencySweepGroupBox.Controls.Add(this.resumeSweepButton);
            this.frequencySweepGroupBox.Controls.Add(this.label1);
            this.frequencySweepGroupBox.Controls.Add(this.sweepTimeNumericUpDown);
            this.frequencySweepGroupBox.Controls.Add(this.pauseSweepButton);
            this.frequencySweepGroupBox.Controls.Add(this.endFrequencyLabel);
            this.frequencySweepGroupBox.Controls.Add(this.endFrequencyNumericUpDown);
            this.frequencySweepGroupBox.Controls.Add(this.startFrequencyLabel);
            this.frequencySweepGroupBox.Controls.Add(this.startFrequencyNumericUpDown);
            this.frequencySweepGroupBox.Controls.Add(this.sweepUpButton);
            this.frequencySweepGroupBox.Controls.Add(this.sweepDownButton);
            this.frequencySweepGroupBox.Name = "FrequencySweepGroupBox";
            this.frequencySweepGroupBox.TabStop = false;
            // 
            // resumeSweepButton
            // 
            resources.ApplyResources(this.resumeSweepButton, "ResumeSweepButton");
            this.resumeSweepButton.Name = "ResumeSweepButton";
            this.resumeSweepButton.UseVisualStyleBackColor = true;
            this.resumeSweepButton.Click += new System.EventHandler(this.resumeSweepButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // sweepTimeNumericUpDown
            // 
            resources.ApplyResources(this.sweepTimeNumericUpDown, "SweepTimeNumericUpDown");
            this.sweepTimeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.sweepTimeNumericUpDown.Name = "SweepTimeNumericUpDown";
            this.sweepTimeNumericUpDown.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.sweepTimeNumericUpDown.ValueChanged += new System.EventHandler(this.SweepTimeNumericUpDown_ValueChanged);
            // 
            // pauseSweepButton
            // 
            resources.ApplyResources(this.pauseSweepButton, "PauseSweepButton");
            this.pauseSweepButton.Name = "PauseSweepButton";
            this.pauseSweepButton.UseVisualStyleBackColor = false;
            this.pauseSweepButton.Click += new System.EventHandler(this.PauseSweepButton_Click);
            // 
            // endFrequencyLabel
            // 
            resources.ApplyResources(this.endFrequencyLabel, "EndFrequencyLabel");
            this.endFrequencyLabel.Name = "EndFrequencyLabel";
            // 
            // endFrequencyNumericUpDown
            // 
            this.endFrequencyNumericUpDown.DecimalPlaces = 2;
            resources.ApplyResources(this.endFrequencyNumericUpDown, "EndFrequencyNumericUpDown");
            this.endFrequencyNumericUpDown.Name = "EndFrequencyNumericUpDown";
            this.endFrequencyNumericUpDown.UserValueChangeConfirmation += new System.EventHandler<Velbebex.Common.Controls.ChangeConfirmingNumericUpDownCancelEventArgs>(this.endFrequencyNumericUpDown_UserValueChangeConfirmation);
            this.endFrequencyNumericUpDown.ValueChanged += new System.EventHandler(this.EndFrequency_ValueChanged);
            // 
            // startFrequencyLabel
            // 
            resources.ApplyResources(this.startFrequencyLabel, "StartFrequencyLabel");
            this.startFrequencyLabel.Name = "StartFrequencyLabel";
            // 
            // startFrequencyNumericUpDown
            // 
            this.startFrequencyNumericUpDown.DecimalPlaces = 2;
            resources.ApplyResources(this.startFrequencyNumericUpDown, "StartFrequencyNumericUpDown");
            this.startFrequencyNumericUpDown.Name = "StartFrequencyNumericUpDown";
            this.startFrequencyNumericUpDown.UserValueChangeConfirmation += new System.EventHandler<Velbebex.Common.Controls.ChangeConfirmingNumericUpDownCancelEventArgs>(this.StartFrequencyNumericUpDown_UserValueChangeConfirmation);
            this.startFrequencyNumericUpDown.ValueChanged += new System.EventHandler(this.StartFrequency_ValueChanged);
            // 
            // sweepUpButton
            // 
            resources.ApplyResources(this.sweepUpButton, "SweepUpButton");
            this.sweepUpButton.Name = "SweepUpButton";
            this.sweepUpButton.UseVisualStyleBackColor = false;
            this.sweepUpButton.Click += new System.EventHandler(this.SweepUpButton_Click);
            // 
            // sweepDownButton
            // 
            resources.ApplyResources(this.sweepDownButton, "SweepDownButton");
            this.sweepDownButton.Name = "SweepDownButton";
            this.sweepDownButton.UseVisualStyleBackColor = false;
            this.sweepDownButton.Click += new System.EventHandler(this.SweepDownButton_Click);
            // 
            // frequencyAndWaveformPanel
            // 
            this.frequencyAndWaveformPanel.Controls.Add(this.frequencyLabel);
            this.frequencyAndWaveformPanel.Controls.Add(this.frequencyNumericUpDown);
            resources.ApplyResources(this.frequencyAndWaveformPanel, "FrequencyAndWaveformPanel");
            this.frequencyAndWaveformPanel.Name = "FrequencyAndWaveformPanel";
            // 
            // frequencyLabel
            // 
            resources.ApplyResources(this.frequencyLabel, "FrequencyLabel");
            this.frequencyLabel.Name = "FrequencyLabel";
            // 
            // frequencyNumericUpDown
            // 
            this.frequencyNumericUpDown.DecimalPlaces = 2;
            resources.ApplyResources(this.frequencyNumericUpDown, "FrequencyNumericUpDown");
            this.frequencyNumericUpDown.Maximum = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            this.frequencyNumericUpDown.Name = "FrequencyNumericUpDown";
            this.frequencyNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.frequencyNumericUpDown.ValueChanged += new System.EventHandler(this.FrequencyNumericUpDown_ValueChanged);
            // 
            // sweepModeCheckBox
            // 
            resources.ApplyResources(this.sweepModeCheckBox, "SweepModeCheckBox");
            this.sweepModeCheckBox.Name = "SweepModeCheckBox";
            this.sweepModeCheckBox.UseVisualStyleBackColor = true;
            this.sweepModeCheckBox.CheckedChanged += new System.EventHandler(this.SweepModeCheckBox_CheckedChanged);
            // 
            // muteButton
            // 
            this.muteButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.muteButton, "MuteButton");
            this.muteButton.ImageList = this.mutedIconsImageList;
            this.muteButton.Name = "MuteButton";
            this.muteButton.UseVisualStyleBackColor = false;
            this.muteButton.Click += new System.EventHandler(this.muteButton_Click);
            // 
            // minimumFrequencyLabel
            // 
            resources.ApplyResources(this.minimumFrequencyLabel, "MinimumFrequencyLabel");
            this.minimumFrequencyLabel.Name = "MinimumFrequencyLabel";
            // 
            // maximumFrequencyLabel
            // 
            resources.ApplyResources(this.maximumFrequencyLabel, "MaximumFrequencyLabel");
            this.maximumFrequencyLabel.Name = "MaximumFrequencyLabel";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("WaveFormComboBox.Items"),
            resources.GetString("WaveFormComboBox.Items1")});
            resources.ApplyResources(this.comboBox1, "WaveFormComboBox");
            this.comboBox1.Name = "WaveFormComboBox";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.WaveFormComboBox_SelectedIndexChanged);
            // 
            // waveTypeLabel
            // 
            resources.ApplyResources(this.waveTypeLabel, "WaveTypeLabel");
            this.waveTypeLabel.Name = "WaveTypeLabel";
            // 
            // sourceLabel
            // 
            resources.ApplyResources(this.sourceLabel, "SourceLabel");
            this.sourceLabel.Name = "SourceLabel";
            // 
            // _outOfFrequencyRangeTableLayoutPanel
            // 
            resources.ApplyResources(this._outOfFrequencyRangeTableLayoutPanel, "_outOfFrequencyRangeTableLayoutPanel");
            this._outOfFrequencyRangeTableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
            this._outOfFrequencyRangeTableLayoutPanel.Controls.Add(this._frequencyOutOfRangePanel, 0, 0);
            this._outOfFrequencyRangeTableLayoutPanel.Name = "_outOfFrequencyRangeTableLayoutPanel";
            // 
            // _frequencyOutOfRangePanel
            // 
            resources.ApplyResources(this._frequencyOutOfRangePanel, "_frequencyOutOfRangePanel");
            this._frequencyOutOfRangePanel.ForeColor = System.Drawing.Color.Red;
            this._frequencyOutOfRangePanel.Name = "_frequencyOutOfRangePanel";
            // 
            // FunctionGeneratorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._outOfFrequencyRangeTableLayoutPanel);
            this.Controls.Add(this.sourceLabel);
            this.Controls.Add(this.waveTypeLabel);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.maximumFrequencyLabel);
            this.Controls.Add(this.minimumFrequencyLabel);
            this.Controls.Add(this.muteButton);
            this.Controls.Add(this.sweepModeCheckBox);
            this.Controls.Add(this.frequencyAndWaveformPanel);
            this.Controls.Add(this.frequencySweepGroupBox);
            this.Controls.Add(this.vibrationComboBox);
            this.Controls.Add(this._frequencyTrackBar);
            this.Controls.Add(this._correctionFactorLabel);
            this.Controls.Add(this._correctionFactorNumericUpDown);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FunctionGeneratorForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FunctionGeneratorForm_FormClosing);
            this.Shown += new System.EventHandler(this.FunctionGeneratorForm_Shown);
            this.VisibleChanged += new System.EventHandler(this.FunctionGeneratorForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this._correctionFactorNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._frequencyTrackBar)).EndInit();
            this.frequencySweepGroupBox.ResumeLayout(false);
            this.frequencySweepGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sweepTimeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.endFrequencyNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.startFrequencyNumericUpDown)).EndInit();
            this.frequencyAndWaveformPanel.ResumeLayout(false);
            this.frequencyAndWaveformPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.frequencyNumericUpDown)).EndInit();
            this._outOfFrequencyRangeTableLayoutPanel.ResumeLayout(false);
            this._outOfFrequencyRangeTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Methods
    }
}
