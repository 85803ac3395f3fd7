/*
 * Edits the spectrum window, FFT size and harmonic marker count of an AdvancedOptions instance.
 * ResetFilterValues copies values into the controls under a loading flag. Every later user change
 * writes all three values into the instance taken by SetAdvancedOptions. Until that method has
 * been called, changes are dropped.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.VibrationSettings;
using WindowType = Velbebex.Automotive.DSP.Spectrum.WindowType;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// Settings panel for the spectrum: window function, FFT size and number of harmonic markers.
    /// Like <see cref="FilterOptions"/>, changes write straight into the AdvancedOptions given to
    /// SetAdvancedOptions, so that method must be called before the user can interact.
    /// </summary>
    public class FftOptions : UserControl
    {
        /// <summary>
        /// The FFT sizes AdvancedOptions.LoadXml accepts: 32768 up to 524288 bins.
        /// </summary>
        private static readonly int[] FftCounts = { 32768, 65536, 131072, 262144, 524288 };

        private readonly ComboBox _window;
        private readonly ComboBox _fftCount;
        private readonly NumericUpDown _harmonicMarkers;
        private AdvancedOptions _advancedOptions;
        /// <summary>
        /// True only inside ResetFilterValues, so the change events raised by its assignments do
        /// not write the loaded values back.
        /// </summary>
        private bool _loading;

        public FftOptions()
        {
            _window = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
            // Distinct drops enum names that share a value, so each window appears only once.
            _window.Items.AddRange(Enum.GetValues(typeof(WindowType)).Cast<WindowType>().Distinct().Cast<object>().ToArray());
            _fftCount = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
            // Sizes are stored as boxed ints, which compare equal by value when a loaded FftCount
            // is selected below.
            _fftCount.Items.AddRange(FftCounts.Cast<object>().ToArray());
            _harmonicMarkers = new NumericUpDown { Minimum = 0, Maximum = 50, Width = 70 };

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            AddRow(layout, "Window", _window);
            AddRow(layout, "FFT size", _fftCount);
            AddRow(layout, "Harmonic markers", _harmonicMarkers);
            Controls.Add(layout);

            _window.SelectedIndexChanged += OnValueChanged;
            _fftCount.SelectedIndexChanged += OnValueChanged;
            _harmonicMarkers.ValueChanged += OnValueChanged;
        }

        public VibrationAnalyser VibrationAnalyser { get; set; }

        internal IVibrationSettings VibrationSettings { get; set; }

        public void SetAdvancedOptions(IVibrationSettings settings)
        {
            _advancedOptions = settings.AdvancedOptions;
        }

        /// <summary>
        /// Loads the given options into the controls without writing them back.
        /// </summary>
        public void ResetFilterValues(AdvancedOptions advancedOptions)
        {
            _loading = true;
            try
            {
                _window.SelectedItem = advancedOptions.Window;
                _fftCount.SelectedItem = advancedOptions.FftCount;
                // Clamped because NumericUpDown rejects values outside 0 to 50: a count of 80
                // loads as 50.
                _harmonicMarkers.Value = Math.Min(_harmonicMarkers.Maximum, Math.Max(_harmonicMarkers.Minimum, advancedOptions.HarmonicMarkerCount));
            }
            finally
            {
                _loading = false;
            }
        }

        private static void AddRow(TableLayoutPanel layout, string text, Control control)
        {
            layout.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // Before SetAdvancedOptions there is nowhere to write, so user changes are dropped.
            if (_loading || _advancedOptions == null)
                return;
            // A combo box with nothing selected leaves its option unchanged instead of writing a
            // default.
            if (_window.SelectedItem != null)
                _advancedOptions.Window = (WindowType)_window.SelectedItem;
            if (_fftCount.SelectedItem != null)
                _advancedOptions.FftCount = (int)_fftCount.SelectedItem;
            // Every change writes all three values, not only the one that changed.
            _advancedOptions.HarmonicMarkerCount = (int)_harmonicMarkers.Value;
        }
    }
}
