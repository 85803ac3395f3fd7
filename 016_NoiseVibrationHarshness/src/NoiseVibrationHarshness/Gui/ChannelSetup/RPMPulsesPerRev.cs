using System;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    /// <summary>
    /// Label and number box for the pulses per revolution of a square-wave RPM input; reports each change.
    /// </summary>
    public class RPMPulsesPerRev : UserControl
    {
        private readonly Label _label;
        private readonly NumericUpDown _pulses;

        public RPMPulsesPerRev()
        {
            _label = new Label
            {
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Text = MelnoZa.Common.Properties.Resources.RPMPulsesPerRev_InitializeComponent_Pulses_per_RPM
            };
            _pulses = new NumericUpDown
            {
                Anchor = AnchorStyles.Left,
                DecimalPlaces = 1,
                Minimum = 0.5m,
                Maximum = 1000m,
                Increment = 0.5m,
                Value = 1m,
                Width = 70
            };
            _pulses.ValueChanged += OnPulsesValueChanged;

            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, WrapContents = false };
            layout.Controls.Add(_label);
            layout.Controls.Add(_pulses);
            Controls.Add(layout);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// Raised with the new number of pulses per revolution when it changes.
        /// </summary>
        public event Action<double> ValueChanged;

        public double GetValue()
        {
            return (double)_pulses.Value;
        }

        /// <summary>
        /// Shows the value (clamped to the box's range); a changed value raises <see cref="ValueChanged"/>, as
        /// the static RPM box does, so values from the wizard or the saved settings reach the tach controller.
        /// </summary>
        public void SetValue(double pulsesPerRevolution)
        {
            _pulses.Value = Math.Min(_pulses.Maximum, Math.Max(_pulses.Minimum, (decimal)pulsesPerRevolution));
        }

        private void OnPulsesValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke((double)_pulses.Value);
        }
    }
}
