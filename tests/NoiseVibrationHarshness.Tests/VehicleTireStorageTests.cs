/*
 * Writes a tyre with WriteBinary and reads it back through the BinaryReader constructor, checking
 * the width, profile and rim diameter survive.
 */
using System.IO;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// A tyre as the .pddata stream stores it.
    /// </summary>
    public class VehicleTireStorageTests
    {
        private readonly TireCorrectionFactorsLookup lookup = new TireCorrectionFactorsLookup(1.03);

        [Fact]
        public void ATyreSizeReadsBackFromTheDataStreamAsWritten()
        {
            var stream = new MemoryStream();
            new Tire(205, 55, 16, lookup).WriteBinary(new BinaryWriter(stream));
            // Rewound so the reader starts at the tyre's first written byte.
            stream.Position = 0;

            // Reads with true as the second argument and the same lookup the writer's tyre used.
            var read = new Tire(new BinaryReader(stream), true, lookup);

            Assert.Equal(new double[] { 205, 55, 16 }, new[] { read.Width, read.Profile, read.RimDiameter });
        }
    }
}
