/*
 * Loads a small manufacturer-code library from an in-memory XML stream and looks up the code taken
 * from a VIN. It then runs the VIN checks on a valid 17-character VIN, on one containing a letter
 * O and on one that is a character short. LoadLibrary and GetVehicle are called on the type
 * itself, so the loaded codes are held in static state that later lookups read.
 */
using System.IO;
using System.Text;
using Velbebex.Automotive.Vin;
using Velbebex.Automotive.Vin.Database;
using Xunit;

namespace Velbebex.Automotive.Tests
{
    /// <summary>
    /// The VIN library (world manufacturer identifiers loaded from XML, as MelnoZa loads its
    /// MelnoZa.Vehicles.Vin file) and the VIN checks.
    /// </summary>
    public class VinTests
    {
        /// <summary>
        /// The third entry has no WMI element, so it gives no code to look up.
        /// </summary>
        private const string Library =
            "<WMICodes>" +
            "<WMIEntry><WMI>WVW</WMI><Manufacturer>Volkswagen</Manufacturer></WMIEntry>" +
            "<WMIEntry><WMI>1FT</WMI><Manufacturer>Ford Truck</Manufacturer></WMIEntry>" +
            "<WMIEntry><Manufacturer>No code</Manufacturer></WMIEntry>" +
            "</WMICodes>";

        [Fact]
        public void ManufacturerIsFoundFromTheVinsIdentifier()
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Library)))
            {
                VinLibrary.LoadLibrary(stream);
            }

            // The WMI is the first three characters of the VIN, here 1FT.
            var description = new VehicleDescription("1FTFW1ET5DFC10312");

            Assert.Equal("1FT", description.Wmi);
            Assert.Equal("Ford Truck", VinLibrary.GetVehicle(description.Wmi).Manufacturer);
            // An unknown code gives null rather than throwing.
            Assert.Null(VinLibrary.GetVehicle("ZZZ"));
        }

        [Fact]
        public void ValidVinPassesTheChecks()
        {
            var validator = new VinValidator("1FTFW1ET5DFC10312");

            Assert.False(validator.IssuesDetected);
        }

        [Fact]
        public void VinWithLetterOOrWrongLengthFailsTheChecks()
        {
            // These are the same 17 characters as the valid VIN, with one digit replaced by O, so
            // only the character check fails.
            var withO = new VinValidator("1FTFW1ET5DFCO0312");
            Assert.True(withO.ContainsDisallowedCharacters);
            Assert.False(withO.HasIncorrectLength);
            Assert.True(withO.IssuesDetected);

            // This VIN has 16 characters, which is one too few.
            var tooShort = new VinValidator("1FTFW1ET5DFC1031");
            Assert.False(tooShort.ContainsDisallowedCharacters);
            Assert.True(tooShort.HasIncorrectLength);

            // Assert.Throws matches the exact type, so VehicleDescription must throw
            // System.Exception itself for a VIN of the wrong length.
            Assert.Throws<System.Exception>(() => new VehicleDescription("1FTFW1ET5DFC1031"));
        }
    }
}
