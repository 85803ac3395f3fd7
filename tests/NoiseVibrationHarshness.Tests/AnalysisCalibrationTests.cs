/*
 * Drives the accelerometer calibration wizard through its own buttons and checks what it writes
 * into the shared settings. Each test builds fresh settings with a four-channel mock converter and
 * the default hardware configuration, then pairs the wizard with a capture control that has no
 * frame handler. The first test feeds readings straight into the wizard with PushSignal, stepping
 * it from axis up to axis down to Finish. The second test shows the wizard modally and reads the
 * settings' private notification field to check that it has unsubscribed.
 */
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.CaptureController;
using Velbebex.Devices;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The accelerometer calibration wizard: the sensor held still with its axis up, then down; the
    /// calibration value is half the difference of the two steady levels.
    /// </summary>
    public class AnalysisCalibrationTests
    {
        /// <summary>
        /// Searches depth first and lazily. Direct children that match by Name or by Text come
        /// before any nested match, and FirstOrDefault stops at the first hit, returning null if
        /// there is none. Matching on Text is what lets the test find "Next &gt;" and "Finish".
        /// </summary>
        private static Button Find(Control parent, string nameOrText) =>
            parent.Controls.Cast<Control>()
                .SelectMany(c => c is Button b && (b.Name == nameOrText || b.Text == nameOrText) ? new[] { b } : new Button[0])
                .Concat(parent.Controls.Cast<Control>().Select(c => Find(c, nameOrText)).Where(b => b != null))
                .FirstOrDefault();

        private static NoiseVibrationHarshness.VibrationSettings.VibrationSettings NewSettings()
        {
            // Service registration is guarded by a static flag, so calling it again in every test
            // registers only once per process.
            AnalysisServices.Register();
            var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures())
            {
                Converter = new Mock4000A(4, OemType.Png)
            };
            settings.NvhHardwareConfiguration.SetDefaultConfiguration();
            return settings;
        }

        [Fact]
        public void TwoSteadyAxisLevelsGiveTheCalibrationValueAndAFlippedRepeatIsRefused()
        {
            var settings = NewSettings();
            using (var capture = new CaptureControl(null))
            using (var wizard = new CalibrationWizard(settings, capture))
            {
                bool finished = false;
                wizard.Finished += () => finished = true;
                wizard.Show();

                // Axis up: 101 steady readings (the 101st completes the run).
                Find(wizard, "btnStartCalibration").PerformClick();
                for (int i = 0; i <= 100; i++) wizard.PushSignal(0.52);
                Find(wizard, "Next >").PerformClick();

                // Axis down: the same level again means the sensor was not turned over.
                Find(wizard, "btnStartCalibration").PerformClick();
                wizard.PushSignal(0.52);
                // Find with true also searches nested controls and may return more than one
                // lblStatus; the status checked is the last one found.
                Assert.Equal(MelnoZa.Common.Properties.Resources.Incorrect_Sensor_Direction,
                    wizard.Controls.Find("lblStatus", true).Last().Text);
                for (int i = 0; i <= 100; i++) wizard.PushSignal(-0.48);
                Find(wizard, "Finish").PerformClick();

                Assert.True(finished);
                // The steady levels 0.52 and -0.48 give (0.52 - (-0.48)) / 2 = 0.5, compared to
                // six decimal places. Single also requires the default configuration to hold
                // exactly one box.
                Assert.Equal(0.5, settings.NvhHardwareConfiguration.NvhBoxConfigurations.Single().CalibrationValue, 6);
            }
        }

        [Fact]
        public void AClosedWizardNoLongerListensToConfigurationChanges()
        {
            var settings = NewSettings();
            // Shown modal, as the analyser's Calibrate menu shows it; closing does not dispose it.
            using (var capture = new CaptureControl(null))
            using (var wizard = new CalibrationWizard(settings, capture))
            {
                // Closing as soon as the wizard is shown makes ShowDialog return without any
                // input.
                wizard.Shown += (sender, e) => wizard.Close();
                wizard.ShowDialog();

                // The event's backing field is private, so it is read by reflection; it is null
                // when nobody is subscribed, hence the empty-array fallback below.
                var listeners = (System.Action)typeof(NoiseVibrationHarshness.VibrationSettings.VibrationSettings)
                    .GetField("NotifyConfigurationChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(settings);
                Assert.DoesNotContain(listeners?.GetInvocationList() ?? new System.Delegate[0], d => d.Target == wizard);
            }
        }
    }
}
