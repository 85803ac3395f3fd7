/*
 * Shows an RPM reading as text, with a check icon when it is above zero and a cross otherwise,
 * starting at 0 with the cross.
 */
using System.Windows.Forms;
using QuavoRix.Windows.Forms;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui
{
    public partial class VehicleRpmDisplay : UserControl
    {
        private double _rpm;

        public VehicleRpmDisplay()
        {
            InitializeComponent();
            SetSignalQualityControlState(0.0);
        }

        public void UpdateDisplayedRpmValue(double rpm)
        {
            this.ExecuteOnUiThread(() =>
            {
                // Redraws only when the value differs from the last one shown.
                if (_rpm != rpm)
                {
                    SetSignalQualityControlState(rpm);
                }
            });
        }

        private void SetSignalQualityControlState(double rpm)
        {
            var active = rpm > 0;
            _pbSignalQualityRpm.Image = active ? Resources.CheckIcon : Resources.CrossIcon;
            // n0 rounds away decimals and groups thousands by the current culture, e.g. 1234.6
            // becomes "1,235 RPM" in en-US.
            _signalQualityRPMText.Text = $@"{rpm:n0} RPM";
            _rpm = rpm;
        }
    }
}
