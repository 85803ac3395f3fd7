/*
 * Shows a group of five exclusive filter-type buttons (none, low-pass, high-pass, band-pass,
 * band-stop) and two frequency threshold boxes, and keeps them in step with an AdvancedOptions
 * object. SetAdvancedOptions must run before ResetFilterValues or any user input, because the
 * click and value-change handlers write straight into the stored AdvancedOptions.
 * ResetFilterValues reads a given AdvancedOptions into the controls, clamping thresholds to the
 * sensor's range, and turns its enable flags into one Filter. After each change the enabled boxes
 * and the red invalid-threshold label are refreshed from the checked button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MelnoZa.Common.Controls;

using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;

using Filter = Velbebex.Automotive.DSP.FilterController.Filter;

namespace NoiseVibrationHarshness.Gui
{
    public class FilterOptions : UserControl
    {
        /// <summary>
        /// Pixel width for the widest measured button text; at or above it every button label is
        /// split onto several lines.
        /// </summary>
        private const int ToolStripButtonMaxWidth = 74;
        /// <summary>
        /// Options that user edits are written into; it stays null until SetAdvancedOptions is
        /// called.
        /// </summary>
        private AdvancedOptions _advancedOptions;
        /// <summary>
        /// Supplies the hardware configuration whose maximum sensor frequency caps both threshold
        /// boxes.
        /// </summary>
        private IVibrationSettings _settings;
        private VibrationAnalyser _vibrationAnalyser;
        private IVibrationSettings _activeSettings;

        private IContainer components;
        private Label label2;
        private Label label1;
        private NumericFormatUpDown _highFrequencyThreshold;
        private NumericFormatUpDown _lowFrequencyThreshold;
        private GroupBox groupBox1;
        private Label _labelInvalidThresholds;
        private ToolStrip _toolStripFilters;
        private ToolStripButton _noFilterButton;
        private ToolStripButton _lowPassButton;
        private ToolStripButton _highPassButton;
        private ToolStripButton _bandPassButton;
        private ToolStripButton _bandStopButton;

        internal IVibrationSettings ActiveSettings
        {
            get => _activeSettings;

            set => _activeSettings = value;
        }

        /// <summary>
        /// The checked tool strip button is the only store of the selected filter; no separate
        /// field holds it.
        /// </summary>
        private Filter Filter
        {
            get
            {
                // Buttons are tested in a fixed order, and if none is checked the result is
                // Filter.None.
                if (_lowPassButton.Checked)
                {
                    return Filter.Lowpass;
                }

                if (_highPassButton.Checked)
                {
                    return Filter.Highpass;
                }

                if (_bandPassButton.Checked)
                {
                    return Filter.Bandpass;
                }

                return _bandStopButton.Checked ? Filter.Bandstop : Filter.None;
            }

            set
            {
                // Every button is cleared first so exactly one stays checked after the switch; the
                // cast assumes each tool strip item is a ToolStripButton.
                foreach (ToolStripButton button in _toolStripFilters.Items.Cast<ToolStripButton>())
                {
                    button.Checked = false;
                }

                switch (value)
                {
                    case Filter.Lowpass:
                        _lowPassButton.Checked = true;
                        break;
                    case Filter.Highpass:
                        _highPassButton.Checked = true;
                        break;
                    case Filter.Bandpass:
                        _bandPassButton.Checked = true;
                        break;
                    case Filter.Bandstop:
                        _bandStopButton.Checked = true;
                        break;

                    // Filter.None and any value not listed fall back to the no-filter button.
                    default:
                        _noFilterButton.Checked = true;
                        break;
                }
            }
        }

        public FilterOptions()
        {
            InitializeComponent();

            _toolStripFilters.Renderer = new CheckedButtonRenderer();

            // Runs after InitializeComponent because it measures the text and fonts that the
            // resources apply to the buttons.
            SetLargeMediumSmallDependingOnHowTwiceLong();
        }

        public VibrationAnalyser VibrationAnalyser
        {
            get => _vibrationAnalyser;

            set => _vibrationAnalyser = value;
        }

        /// <summary>
        /// Stores the options object by reference, so later edits change the caller's
        /// AdvancedOptions directly.
        /// </summary>
        public void SetAdvancedOptions(IVibrationSettings settings)
        {
            _advancedOptions = settings.AdvancedOptions;
            _settings = settings;
        }

        public void ResetFilterValues(AdvancedOptions advancedOptions)
        {
            // Raises both Maximum values to the sensor limit before clamping, so the clamp below
            // uses the hardware range rather than the designer default of 2000.
            ImportSensorConfiguration();

            // True only when low-pass and high-pass are both enabled with neither band flag set;
            // the two thresholds are then swapped. For example LowThreshold 100 and HighThreshold
            // 500 put 500 in the low box and 100 in the high box.
            var highLowSwapped = !advancedOptions.BandpassEnable
                              && !advancedOptions.BandRejectEnable
                              && advancedOptions.LowpassEnable
                              && advancedOptions.HighpassEnable;

            var lowThreshold = highLowSwapped ? advancedOptions.HighThreshold : advancedOptions.LowThreshold;

            var highThreshold = highLowSwapped ? advancedOptions.LowThreshold : advancedOptions.HighThreshold;

            // Clamps to [Minimum, Maximum] because NumericUpDown rejects values outside that
            // range. With the default 15 to 2000 Hz, a threshold of 10 becomes 15. Setting Value
            // fires the ValueChanged handler, which writes the clamped value into the stored
            // _advancedOptions, not into the argument.
            _lowFrequencyThreshold.Value = Math.Min(
                _lowFrequencyThreshold.Maximum,
                Math.Max(_lowFrequencyThreshold.Minimum, lowThreshold));

            _highFrequencyThreshold.Value = Math.Min(
                _highFrequencyThreshold.Maximum,
                Math.Max(_highFrequencyThreshold.Minimum, highThreshold));

            // Convert turns low-pass plus high-pass into Bandpass, so the swapped case above ends
            // up as a band filter.
            Filter = Convert(advancedOptions);

            // The filter type is written into the stored options only when it differs from what
            // those options already convert to.
            if (Convert(_advancedOptions) != Filter)
            {
                _advancedOptions.FilterType = Filter;
            }

            UpdateControlEnabledState();
            UpdateLabelInvalidVisibility();
        }

        /// <summary>
        /// Convert a object of type AdvancedOptions to the Filter enum type. Use priority
        /// to resolve any ambiguity i.e. a combination of HighpassEnable and LowpassEnable resolves to
        /// Filter.Bandpass
        /// </summary>
        private static Filter Convert(AdvancedOptions options)
        {
            // Priority order is band-pass, then band-reject, then low-pass with high-pass, then
            // low-pass alone, then high-pass alone.
            if (options.BandpassEnable)
            {
                return Filter.Bandpass;
            }

            if (options.BandRejectEnable)
            {
                return Filter.Bandstop;
            }

            if (options.LowpassEnable)
            {
                if (options.HighpassEnable)
                {
                    return Filter.Bandpass;
                }
            }

            if (options.LowpassEnable)
            {
                return Filter.Lowpass;
            }

            return options.HighpassEnable ? Filter.Highpass : Filter.None;
        }

        private void SetLargeMediumSmallDependingOnHowTwiceLong()
        {
            float widest;

            // A throwaway 1x1 bitmap supplies a Graphics object for text measurement outside of
            // painting; the using block disposes it.
            using (var graphics = Graphics.FromImage(new Bitmap(1, 1)))
            {
                widest = _toolStripFilters.Items.OfType<ToolStripButton>()
                    .Select(button => graphics.MeasureString(button.Text, button.Font).Width)
                    .Max();
            }

            if (widest < ToolStripButtonMaxWidth)
            {
                // All tool strip buttons will fit on one line.
                return;
            }

            // Each space becomes a line break, so a label of two or more words spans two or more
            // lines and the buttons stay narrow.
            _noFilterButton.Text = _noFilterButton.Text.Replace(" ", Environment.NewLine);
            _lowPassButton.Text = _lowPassButton.Text.Replace(" ", Environment.NewLine);
            _highPassButton.Text = _highPassButton.Text.Replace(" ", Environment.NewLine);
            _bandPassButton.Text = _bandPassButton.Text.Replace(" ", Environment.NewLine);
            _bandStopButton.Text = _bandStopButton.Text.Replace(" ", Environment.NewLine);
        }

        private void ImportSensorConfiguration()
        {
            if (_settings == null)
            {
                return;
            }

            var hardwareConfig = _settings.NvhHardwareConfiguration;

            if (hardwareConfig != null)
            {
                // Both boxes share the sensor's maximum frequency response; the step is skipped
                // when the settings or their hardware configuration are null.
                _lowFrequencyThreshold.Maximum = _highFrequencyThreshold.Maximum = hardwareConfig.MaxSensorFrequencyResponse;
            }
        }

        private void UpdateLabelInvalidVisibility()
        {
            // Only band filters need low below high. Equal values also count as invalid, so 200 Hz
            // in both boxes shows the label.
            _labelInvalidThresholds.Visible = (Filter == Filter.Bandpass || Filter == Filter.Bandstop)
                                           && _lowFrequencyThreshold.Value >= _highFrequencyThreshold.Value;
        }

        private void UpdateControlEnabledState()
        {
            switch (Filter)
            {
                case Filter.None:
                    // No filter uses neither threshold, so both boxes are disabled.
                    _lowFrequencyThreshold.Enabled = _highFrequencyThreshold.Enabled = false;
                    break;

                case Filter.Bandstop:
                case Filter.Bandpass:
                    _lowFrequencyThreshold.Enabled = _highFrequencyThreshold.Enabled = true;
                    break;

                case Filter.Lowpass:
                    // Low-pass uses only the low box and high-pass only the high box, so the other
                    // one is disabled.
                    _lowFrequencyThreshold.Enabled = true;
                    _highFrequencyThreshold.Enabled = false;
                    break;

                case Filter.Highpass:
                    _highFrequencyThreshold.Enabled = true;
                    _lowFrequencyThreshold.Enabled = false;
                    break;
            }
        }

        private void lowFrequencyThreshold_ValueChanged(object sender, EventArgs e)
        { 
            // The cast to int drops any fractional part of the box value before it is stored.
            _advancedOptions.LowThreshold = (int)_lowFrequencyThreshold.Value;
            UpdateLabelInvalidVisibility();
        }

        private void highFrequencyThreshold_ValueChanged(object sender, EventArgs e)
        {
            _advancedOptions.HighThreshold = (int)_highFrequencyThreshold.Value;
            UpdateLabelInvalidVisibility();
        }

        private void toolStripFilters_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            foreach (ToolStripButton button in _toolStripFilters.Items.Cast<ToolStripButton>())
            {
                // Makes the buttons act like radio buttons: only the clicked item stays checked,
                // including when it was already checked.
                button.Checked = button.Equals(e.ClickedItem);
            }

            // The filter type is stored before the enabled states and the invalid label are
            // refreshed from it.
            _advancedOptions.FilterType = Filter;
            UpdateControlEnabledState();
            UpdateLabelInvalidVisibility();
        }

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

        /// <summary>
        /// The thresholds default to 15 to 2000 Hz in steps of 5, and the no-filter button starts
        /// checked. Each Value is set before its ValueChanged handler is attached, so setup never
        /// writes into the still-null _advancedOptions.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FilterOptions));
            label2 = new Label();
            label1 = new Label();
            groupBox1 = new GroupBox();
            _toolStripFilters = new ToolStrip();
            _noFilterButton = new ToolStripButton();
            _lowPassButton = new ToolStripButton();
            _highPassButton = new ToolStripButton();
            _bandPassButton = new ToolStripButton();
            _bandStopButton = new ToolStripButton();
            _labelInvalidThresholds = new Label();
            _lowFrequencyThreshold = new NumericFormatUpDown();
            _highFrequencyThreshold = new NumericFormatUpDown();
            groupBox1.SuspendLayout();
            _toolStripFilters.SuspendLayout();
            ((ISupportInitialize)_lowFrequencyThreshold).BeginInit();
            ((ISupportInitialize)_highFrequencyThreshold).BeginInit();
            SuspendLayout();

            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";

            // label1
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            // groupBox1
            groupBox1.Controls.Add(_toolStripFilters);
            groupBox1.Controls.Add(_labelInvalidThresholds);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(_lowFrequencyThreshold);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(_highFrequencyThreshold);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;

            // _toolStripFilters
            _toolStripFilters.BackColor = Color.Transparent;
            _toolStripFilters.GripStyle = ToolStripGripStyle.Hidden;
            _toolStripFilters.ImageScalingSize = new Size(50, 50);
            _toolStripFilters.Items.AddRange(new ToolStripItem[]
            {
                _noFilterButton,
                _lowPassButton,
                _highPassButton,
                _bandPassButton,
                _bandStopButton,
            });
            resources.ApplyResources(_toolStripFilters, "_toolStripFilters");
            _toolStripFilters.Name = "_toolStripFilters";
            _toolStripFilters.Stretch = true;
            _toolStripFilters.ItemClicked += toolStripFilters_ItemClicked;

            // _noFilterButton
            _noFilterButton.BackColor = SystemColors.Control;
            _noFilterButton.Checked = true;
            _noFilterButton.CheckState = CheckState.Checked;
            resources.ApplyResources(_noFilterButton, "_noFilterButton");
            _noFilterButton.Name = "_noFilterButton";

            // _lowPassButton
            resources.ApplyResources(_lowPassButton, "_lowPassButton");
            _lowPassButton.Name = "_lowPassButton";

            // _highPassButton
            resources.ApplyResources(_highPassButton, "_highPassButton");
            _highPassButton.Name = "_highPassButton";

            // _bandPassButton
            resources.ApplyResources(_bandPassButton, "_bandPassButton");
            _bandPassButton.Name = "_bandPassButton";

            // _bandStopButton
            resources.ApplyResources(_bandStopButton, "_bandStopButton");
            _bandStopButton.Name = "_bandStopButton";

            // _labelInvalidThresholds
            resources.ApplyResources(_labelInvalidThresholds, "_labelInvalidThresholds");
            _labelInvalidThresholds.ForeColor = Color.Red;
            _labelInvalidThresholds.Name = "_labelInvalidThresholds";

            // _lowFrequencyThreshold
            _lowFrequencyThreshold.Format = "{0} Hz";
            _lowFrequencyThreshold.Increment = 5m;
            resources.ApplyResources(_lowFrequencyThreshold, "_lowFrequencyThreshold");
            _lowFrequencyThreshold.Maximum = 2000m;
            _lowFrequencyThreshold.Minimum = 15m;
            _lowFrequencyThreshold.Name = "_lowFrequencyThreshold";
            _lowFrequencyThreshold.Value = 15m;
            _lowFrequencyThreshold.ValueChanged += lowFrequencyThreshold_ValueChanged;

            // _highFrequencyThreshold
            _highFrequencyThreshold.Format = "{0} Hz";
            _highFrequencyThreshold.Increment = 5m;
            resources.ApplyResources(_highFrequencyThreshold, "_highFrequencyThreshold");
            _highFrequencyThreshold.Maximum = 2000m;
            _highFrequencyThreshold.Minimum = 15m;
            _highFrequencyThreshold.Name = "_highFrequencyThreshold";
            _highFrequencyThreshold.Value = 15m;
            _highFrequencyThreshold.ValueChanged += highFrequencyThreshold_ValueChanged;

            // FilterOptions
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox1);
            Name = "FilterOptions";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            _toolStripFilters.ResumeLayout(false);
            _toolStripFilters.PerformLayout();
            ((ISupportInitialize)_lowFrequencyThreshold).EndInit();
            ((ISupportInitialize)_highFrequencyThreshold).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// A custom renderer to have buttons highlight with standard button colours
        /// </summary>
        private class CheckedButtonRenderer : ToolStripProfessionalRenderer
        {
            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                if (e.Item is ToolStripButton button && button.Checked)
                {
                    // The rectangle is in item-local coordinates, starting at the origin with the
                    // button's size.
                    var rectangle = new Rectangle(Point.Empty, e.Item.Size);

                    // A checked button gets a light blue fill instead of the professional
                    // renderer's default.
                    e.Graphics.FillRectangle(
                        new SolidBrush(Color.FromArgb(200, 225, 255)),
                        rectangle);

                    // Width and height are reduced by one because DrawRectangle draws the right
                    // and bottom edges one pixel past the given size, which would clip the border.
                    e.Graphics.DrawRectangle(
                        new Pen(SystemColors.Highlight),
                        new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1));
                }
                else
                {
                    // Unchecked buttons and other items keep the normal professional rendering.
                    base.OnRenderButtonBackground(e);
                }
            }
        }
    }
}
