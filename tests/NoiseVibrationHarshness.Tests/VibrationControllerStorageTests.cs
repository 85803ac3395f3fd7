/*
 * Saves a VibrationController holding one custom vibration to XML and loads it into a new
 * controller, checking that the custom vibration still points at a wheel vibration of the same
 * order.
 */
using System.Linq;
using System.Text;
using System.Xml;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Custom vibrations as the settings file stores them.
    /// </summary>
    public class VibrationControllerStorageTests
    {
        [Fact]
        public void ACustomVibrationOnAWheelOrderKeepsItsBaseWhenReadBack()
        {
            var controller = new VibrationController();
            // The exact-type test excludes subclasses of WheelVibration, so the base is a plain
            // wheel vibration of order 1.
            var wheel = controller.AllVibrations().OfType<WheelVibration>().First(v => v.GetType() == typeof(WheelVibration) && v.Order == 1f);
            controller.AddCustomVibration(wheel, 2.0, "Tyre", "T", 100);

            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
            {
                // SaveXml writes into an already open element, so the test supplies a Settings
                // root to make the document well formed, and LoadXml is later given that root.
                writer.WriteStartElement("Settings");
                VibrationController.SaveXml(controller, writer);
                writer.WriteEndElement();
            }
            var document = new XmlDocument();
            document.LoadXml(xml.ToString());
            var read = new VibrationController();
            read.LoadXml(document.DocumentElement);

            // Single also checks that reloading produced exactly one custom vibration.
            var custom = read.AllVibrations().OfType<CustomVibration>().Single();
            Assert.IsType<WheelVibration>(custom.BaseVibration);
            Assert.Equal(1f, custom.BaseVibration.Order);
        }
    }
}
