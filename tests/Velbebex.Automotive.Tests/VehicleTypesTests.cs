/*
 * Loads vehicle type definitions from XML through VehicleTypes.Load and checks what is kept. This
 * covers category names chosen by language, PassThru connections with expanded message filters, an
 * asset pulled in by IncludeAsset, and the conversion of a connection to an ISO 15765 advanced
 * configuration. The shared document goes through a temp file, while the theory reads a small
 * document from memory.
 */
using System.IO;
using System.Linq;
using System.Text;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.VehicleTypeDefinitions;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Xunit;

namespace Velbebex.Automotive.Tests
{
    /// <summary>
    /// Vehicle type definitions read from an XML file, the way 016's VehicleTypeDefinitions loads
    /// "Vehicle type definitions.xml".
    /// </summary>
    public class VehicleTypesTests
    {
        /// <summary>
        /// Holds one category with a valid PassThru type, plus two top-level types with no usable
        /// connection. The connection takes its Protocol block from the asset named
        /// Obd29BitProtocol through IncludeAsset.
        /// </summary>
        private const string Definitions = @"<?xml version=""1.0"" encoding=""utf-8""?>
<VehicleTypes>
  <Asset Name=""Obd29BitProtocol"">
    <Protocol>
      <Type>OBD II</Type>
      <ConfirmVehicleConnectionByCheckingService01PidSupport>false</ConfirmVehicleConnectionByCheckingService01PidSupport>
    </Protocol>
  </Asset>
  <Category>
    <Name>Trucks</Name>
    <Name Language=""de-DE, de-AT"">Lastwagen</Name>
    <VehicleType>
      <Name>Truck with 29-bit CAN</Name>
      <Connection>
        <Type>PassThru</Type>
        <Name>Engine CAN</Name>
        <CanIdSize>29 bit</CanIdSize>
        <ConnectionProtocol>ISO 15765</ConnectionProtocol>
        <BaudRate>250000</BaudRate>
        <MessageFilter>
          <AcceptedMessagesAddress>0x18DAF1(00 to 01)</AcceptedMessagesAddress>
          <FlowControlAddress>0x18DA(00 to 01)F1</FlowControlAddress>
          <CanIdSize>29 bit</CanIdSize>
        </MessageFilter>
        <FunctionalRequestAddress>
          <Address>0x18DB33F1</Address>
          <CanIdSize>29 bit</CanIdSize>
        </FunctionalRequestAddress>
        <IncludeAsset Name=""Obd29BitProtocol"" />
      </Connection>
    </VehicleType>
  </Category>
  <VehicleType>
    <Name>Type without a connection</Name>
  </VehicleType>
  <VehicleType>
    <Name>Type with a serial connection</Name>
    <Connection>
      <Type>Serial</Type>
    </Connection>
  </VehicleType>
</VehicleTypes>";

        private static VehicleTypes Load(string language)
        {
            // A new Guid on every call keeps repeated or parallel loads from writing to the same
            // file.
            string file = Path.Combine(Path.GetTempPath(), "h8-vehicle-types-" + System.Guid.NewGuid() + ".xml");
            File.WriteAllText(file, Definitions, Encoding.UTF8);
            try
            {
                using (var stream = File.OpenRead(file))
                {
                    // The result is used after the stream closes, so Load has to read everything
                    // before it returns, and that lets finally delete the file.
                    return VehicleTypes.Load(stream, null, language);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DefinitionsFileGivesCategoriesTypesAndConnections()
        {
            var types = Load("en-US");

            // The two invalid top-level types are skipped; the category keeps its valid type.
            Assert.Empty(types.VehicleTypes);
            var trucks = Assert.Single(types.Categories);
            Assert.Equal("Trucks", trucks.Name);
            var truck = Assert.Single(trucks.VehicleTypes);
            Assert.Equal("Truck with 29-bit CAN", truck.Name);

            var connection = Assert.IsType<PassThruConnection>(Assert.Single(truck.Connections));
            Assert.Equal("Engine CAN", connection.Name);
            Assert.Equal(CanIdSize.TwentyNineBit, connection.CanIdSize);
            Assert.Equal(J2534ProtocolId.Iso15765, connection.ConnectionProtocol);
            Assert.Equal(250000u, connection.BaudRate);
            // Each "(00 to 01)" range expands to one filter per value, placed where the range
            // stands. The accepted address gives 0x18DAF100 and 0x18DAF101, and the flow-control
            // address gives 0x18DA00F1 and 0x18DA01F1.
            Assert.Equal(new[] { (0x18DAF100, 0x18DA00F1), (0x18DAF101, 0x18DA01F1) },
                         connection.MessageFilters.Select(f => (f.AcceptedResponseAddress, f.FlowControlAddress)));
            // This is true because IncludeAsset brings in the asset's single OBD II Protocol item.
            Assert.True(connection.SingleObdiiProtocolItemPresent);
        }

        [Fact]
        public void ConnectionConvertsToAnAdvancedConfiguration()
        {
            var connection = (PassThruConnection)Load("en-US").Categories[0].VehicleTypes[0].Connections[0];

            var configuration = Assert.Single(connection.ConvertToAdvancedConfiguration().Iso15765Configurations);

            // The FunctionalRequestAddress becomes the default broadcast address and keeps its
            // 29-bit size.
            Assert.Equal(new CanAddress(CanIdSize.TwentyNineBit, 0x18DB33F1), configuration.DefaultBroadcastAddress);
            Assert.Equal(new uint[] { 250000 }, configuration.BaudRates);
            // The false value comes from the included asset, not from the connection itself.
            Assert.False(configuration.ConfirmVehicleConnectionByCheckingService01PidSupport);
            Assert.Equal(2, configuration.AcceptedMessages.Count);
        }

        [Theory]
        [InlineData("UDS")]
        [InlineData("OBD II")]
        public void ConnectionWithoutFunctionalAddressConvertsWithTheStandardBroadcast(string protocol)
        {
            // An 11-bit connection with no FunctionalRequestAddress, whose protocol type comes
            // from the theory data.
            string definitions = @"<VehicleTypes><VehicleType><Name>Car</Name><Connection>
  <Type>PassThru</Type><Name>CAN</Name><CanIdSize>11 bit</CanIdSize>
  <ConnectionProtocol>ISO 15765</ConnectionProtocol><BaudRate>500000</BaudRate>
  <Protocol><Type>" + protocol + @"</Type></Protocol>
</Connection></VehicleType></VehicleTypes>";
            VehicleTypes types;
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(definitions)))
            {
                types = VehicleTypes.Load(stream, null, "en-US");
            }
            var connection = (PassThruConnection)Assert.Single(types.VehicleTypes).Connections[0];

            var configuration = Assert.Single(connection.ConvertToAdvancedConfiguration().GetIndividualIso15765ConfigurationsForEachSupportedBaudRate());

            // Without a functional address, UDS and OBD II both fall back to 0x7DF, the standard
            // 11-bit functional request ID.
            Assert.Equal(new CanAddress(CanIdSize.ElevenBit, 0x7DF), configuration.Configuration.DefaultBroadcastAddress);
        }

        [Fact]
        public void LanguageVariantReplacesTheDefaultText()
        {
            // de-AT appears in the Language list "de-DE, de-AT", so Lastwagen replaces the default
            // name.
            Assert.Equal("Lastwagen", Load("de-AT").Categories[0].Name);
        }
    }
}
