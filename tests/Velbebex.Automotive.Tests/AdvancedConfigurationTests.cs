using System.IO;
using System.Linq;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Xunit;
using Config = Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration;

namespace Velbebex.Automotive.Tests
{
    /// <summary>
    /// The ISO 15765 advanced configuration: the standard presets saved to JSON and loaded back.
    /// </summary>
    public class AdvancedConfigurationTests
    {
        [Fact]
        public void StandardConfigurationSavedToJsonLoadsBack()
        {
            var standard = Config.GetStandardConfiguration();
            string file = Path.Combine(Path.GetTempPath(), "h8-advanced-configuration-" + System.Guid.NewGuid() + ".json");
            try
            {
                standard.Save(file);
                var loaded = Config.Load(file);

                Assert.Equal(standard.ToJson(), loaded.ToJson());
                var elevenBit = loaded.Iso15765Configurations[0];
                Assert.Equal("Standard ISO-15765 11-bit", elevenBit.Name);
                Assert.Equal(new CanAddress(CanIdSize.ElevenBit, 0x7DF), elevenBit.DefaultBroadcastAddress);
                Assert.Equal(new uint[] { 500000, 250000 }, elevenBit.BaudRates);
                var firstFilter = elevenBit.AcceptedMessages[0];
                Assert.Equal(0x7E8, firstFilter.AcceptedResponseAddress);
                Assert.Equal(0x7E0, firstFilter.FlowControlAddress);
                Assert.Equal(8, elevenBit.AcceptedMessages.Count);
                Assert.Equal(WwhObdDidType.Vin, loaded.WwhObdIso15765Configurations[0].DataIdentifiers[0].Type);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EachBaudRateBecomesItsOwnConfiguration()
        {
            var split = Config.GetStandardConfiguration().GetIndividualIso15765ConfigurationsForEachSupportedBaudRate();

            // Two ISO-15765 and two WWH-OBD presets at 500k and 250k each, ISO-15765 first.
            Assert.Equal(8, split.Count);
            Assert.Equal(new uint[] { 500000, 250000, 500000, 250000, 500000, 250000, 500000, 250000 },
                         split.Select(c => c.BaudRate));
            Assert.Equal("Standard ISO-15765 11-bit", split[0].Configuration.Name);
            Assert.Equal("Standard WWH-OBD 29-bit (extended)", split[4].Configuration.Name);
        }
    }
}
