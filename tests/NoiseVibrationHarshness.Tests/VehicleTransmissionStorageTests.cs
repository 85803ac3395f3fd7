using System.Globalization;
using System.Text;
using System.Threading;
using System.Xml;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// A transmission built from its ratios, and as the settings file stores it.
    /// </summary>
    public class VehicleTransmissionStorageTests
    {
        [Fact]
        public void ATransmissionKeepsItsEndRatiosAndReportsGearEditsAfterReadingBack()
        {
            // Two gears and four end ratios: the differential ratio is the fourth end ratio.
            var transmission = new Transmission(new[] { 3.5, 2.1 }, new[] { 3.9, 0, 0, 4.1 },
                TransmissionDriveType.RearWheelDrive, "T", TransmissionGearType.Manual);
            Assert.Equal(4.1, transmission.DifferentialRatio);

            // Written and read back on a machine that writes decimal commas.
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Transmission read;
            try
            {
                var xml = new StringBuilder();
                using (var writer = XmlWriter.Create(xml))
                {
                    writer.WriteStartElement("Car");
                    transmission.WriteXml(writer);
                    writer.WriteEndElement();
                }
                var document = new XmlDocument();
                document.LoadXml(xml.ToString());
                read = new Transmission(document.DocumentElement);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
            Assert.Equal(new[] { 3.5, 2.1 }, read.GearRatios);
            Assert.Equal(4.1, read.DifferentialRatio);

            int changes = 0;
            read.TransmissionChanged += (s, e) => changes++;
            read.GearRatios[1] = 2.0;
            Assert.Equal(1, changes);
        }
    }
}
