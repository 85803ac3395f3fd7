using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TSWizards;
using Xunit;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// The setup wizard the plug-in opens at start and from the Setup button: safety warning,
    /// battery connection, cylinder count, ripple check. The plug-in's constructor cannot run here
    /// (hidden values, see SettingsTests), so the wizard gets an instance whose constructor has not
    /// run, as the holder of DeviceConnected; no converter is attached.
    /// </summary>
    public class SetupWizardTests
    {
        [Fact]
        public void StepsLeadToTheRippleCheckAndCancelReportsTheCylinderCount()
        {
            TestOptions.Register();
            var plugin = (CylinderBalance)FormatterServices.GetUninitializedObject(typeof(CylinderBalance));
            GC.SuppressFinalize(plugin);
            var wizard = new CylinderBalanceWizard(plugin, new CaptureConfigurator(), new MelnoZa.Common.Capture.CaptureController(5.0), 4);
            object completedBy = null;
            wizard.Completed += (sender, e) => completedBy = sender;
            try
            {
                wizard.Show();
                wizard.MoveNext();
                wizard.MoveNext();
                var options = wizard.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<AnalysisOptions>()).Single();
                FindButton(options, "6").PerformClick();
                wizard.MoveNext();

                Assert.Equal(6, AnalysisOptions.CylinderCount);
                Assert.Equal("Signal Quality", wizard.Title);
                // Finish waits for six consistent ripple readings.
                Assert.False(wizard.NextEnabled);

                ((Button)typeof(BaseWizard).GetField("Cancel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard)).PerformClick();

                Assert.Same(options, completedBy);
            }
            finally
            {
                AnalysisOptions.CylinderCount = 4;
                wizard.Dispose();
            }
        }

        private static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button && c.Text == text)
                    return (Button)c;
                var found = FindButton(c, text);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
