/*
 * Shows four feature check boxes in one column and exposes each as a bool property that reads and
 * writes the check box directly. No state is kept apart from the controls. A value set before the
 * control is shown is what the user sees, and a read returns the user's latest choice.
 */
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// Feature switches of the NVH options dialog; <see cref="VibrationOptions"/> passes its properties
    /// straight through to these check boxes.
    /// </summary>
    public class FeatureOptions : UserControl
    {
        private readonly CheckBox _advancedMode = new CheckBox { Text = "Advanced mode", AutoSize = true };
        private readonly CheckBox _enableWizard = new CheckBox { Text = "Enable setup wizard", AutoSize = true };
        private readonly CheckBox _calculateRoadSpeed = new CheckBox { Text = "Calculate road speed", AutoSize = true };
        private readonly CheckBox _enableObdLogging = new CheckBox { Text = "Enable OBD logging", AutoSize = true };

        public FeatureOptions()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            layout.Controls.AddRange(new Control[] { _advancedMode, _enableWizard, _calculateRoadSpeed, _enableObdLogging });
            Controls.Add(layout);
        }

        /// <summary>
        /// Setting a different value raises the check box's CheckedChanged, just as a user click
        /// would.
        /// </summary>
        public bool AdvancedMode
        {
            get => _advancedMode.Checked;
            set => _advancedMode.Checked = value;
        }

        public bool EnableWizard
        {
            get => _enableWizard.Checked;
            set => _enableWizard.Checked = value;
        }

        public bool CalculateRoadSpeed
        {
            get => _calculateRoadSpeed.Checked;
            set => _calculateRoadSpeed.Checked = value;
        }

        public bool EnableObdLogging
        {
            get => _enableObdLogging.Checked;
            set => _enableObdLogging.Checked = value;
        }
    }
}
