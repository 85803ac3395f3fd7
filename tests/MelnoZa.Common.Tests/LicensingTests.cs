/*
 * Exercises Licensing against a Mock4000A converter, with feature lists built from XML fragments
 * through Features. Tests either call the static CheckLicence or construct Licensing directly and
 * query it. A plugin's islicensed element holds a boolean rule evaluated against the converter and
 * the feature list. The licence key dialog is driven by a WinForms timer, because CheckLicence
 * does not return while that dialog is shown modally.
 */
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.Licence;
using MelnoZa.Common.Security;
using Velbebex.Devices;
using Xunit;

namespace MelnoZa.Common.Tests
{
    /// <summary>
    /// The licence check, in force, against 015's test converter (variant 000, no NVH licence).
    /// </summary>
    public class LicensingTests
    {
        /// <summary>
        /// Passes null for the OEM stream, so only the given fragment forms the file-based
        /// features.
        /// </summary>
        private static FeaturesLookup Features(string body) =>
            FeaturesLookup.GetInstanceForUnitTesting(FeaturesLookupTests.Xml(body), null);

        [Fact]
        public void APluginWithoutARule_IsLicensed()
        {
            // With an empty feature list there is no islicensed rule for "PropshaftBalancing", and
            // CheckLicence returns true.
            Assert.True(Licensing.CheckLicence(null, new Mock4000A(), "PropshaftBalancing", Features("")));
        }

        [Fact]
        public void Nvh_IsRefused_OnADeviceWithoutLicence()
        {
            // The delegate returns an empty string on every call.
            var licensing = new Licensing(new Mock4000A(), () => string.Empty, Features(""));

            Assert.False(licensing.GetDeviceIsLicenced("NVH"));
        }

        [Fact]
        public void ADeniedDevice_IsRefused()
        {
            var converter = new Mock4000A();
            // The mock's own full model number is the second entry, after a comma and a space, so
            // the check must find the device beyond the first entry of the list.
            var licensing = new Licensing(converter, () => string.Empty,
                Features("<feature name=\"DeniedDevices\">1234/5, " + converter.Information.FullModelNumber + "</feature>"));

            Assert.True(licensing.IncompatibleDevice);
        }

        [Fact]
        public void ARule_IsEvaluatedByFlee()
        {
            // The rule combines two names with "or": NvhEnabled from the converter and
            // InAllowedDevices from the AllowedDevices feature.
            const string rule = "<plugin name=\"BatteryTest\"><islicensed>NvhEnabled or InAllowedDevices</islicensed></plugin>";
            var converter = new Mock4000A();

            // With no NVH licence and no AllowedDevices feature both operands are false, so the
            // plugin is refused.
            Assert.False(new Licensing(converter, () => string.Empty, Features(rule)).GetDeviceIsLicenced("BatteryTest"));
            // The allowed device list ignores leading zeros in the variant: 4425/0 is 4425/000.
            Assert.True(new Licensing(converter, () => string.Empty, Features(rule + "<feature name=\"AllowedDevices\">4425/0</feature>"))
                .GetDeviceIsLicenced("BatteryTest"));
            // Each check builds a new Licensing, so the changed converter flag is seen; the first
            // operand alone now makes the rule true.
            converter.NvhEnabled = true;
            Assert.True(new Licensing(converter, () => string.Empty, Features(rule)).GetDeviceIsLicenced("BatteryTest"));
        }

        [Fact]
        public void TheLicenceKeyDialog_KeepsOkDisabled_ForAWrongKey()
        {
            bool? okEnabled = null;
            // The timer ticks on the UI thread while CheckLicence shows its modal dialog; each
            // tick looks for a visible form holding a TextBox and does nothing until one appears.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Controls.OfType<TextBox>().Any());
                if (dialog == null)
                    return;
                // Stopped first, so the handler acts on the dialog only once.
                timer.Stop();
                var buttons = dialog.Controls.OfType<Button>().ToList();
                // The typed key is one the dialog must not accept; the OK button's state is
                // recorded after the text changes, then Cancel closes the dialog so CheckLicence
                // can return.
                dialog.Controls.OfType<TextBox>().Single().Text = "ABCDE-FGHIJ-KLMNO-PQRST";
                okEnabled = buttons.Single(b => b.DialogResult == DialogResult.OK).Enabled;
                buttons.Single(b => b.DialogResult == DialogResult.Cancel).PerformClick();
            };
            timer.Start();

            // Blocks until the dialog closes; after Cancel it returns false.
            bool licensed = Licensing.CheckLicence(null, new Mock4000A(), "NVH", Features(""));

            // Disposed here so no tick can fire in a later test.
            timer.Dispose();
            // okEnabled stays null if the dialog never appeared, and Assert.False fails on null.
            Assert.False(okEnabled);
            Assert.False(licensed);
        }
    }
}
