/*
 * Checks that Powertrain's copy constructor carries the engine's crankshaft and alternator pulley
 * sizes into the copy.
 */
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// A powertrain copied with its engine.
    /// </summary>
    public class VehicleEngineCopyTests
    {
        private readonly TireCorrectionFactorsLookup lookup = new TireCorrectionFactorsLookup(1.03);

        [Fact]
        public void ACopiedPowertrainKeepsTheEnginePulleySizes()
        {
            var source = new Powertrain(lookup);
            source.Engine.PulleyValues.Crankshaft = 150;
            source.Engine.PulleyValues.Alternator = 60;

            // Only the two pulley values are checked, so other engine fields are not covered here.
            var copy = new Powertrain(source);

            Assert.Equal(150, copy.Engine.PulleyValues.Crankshaft);
            Assert.Equal(60, copy.Engine.PulleyValues.Alternator);
        }
    }
}
