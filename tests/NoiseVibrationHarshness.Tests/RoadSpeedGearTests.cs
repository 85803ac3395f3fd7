using NoiseVibrationHarshness.Tach;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The gear found from a measured gear ratio.
    /// </summary>
    public class RoadSpeedGearTests
    {
        [Fact]
        public void ARatioJustBelowTheTopGearIsTheTopGearWhenUnusedSlotsFollow()
        {
            // Two gears in a six-slot gearbox; 1.9 is within a quarter of the 3.0 to 2.0 step.
            Assert.True(RoadSpeedCalculator.CalculateGear(new[] { 3.0, 2.0, 0, 0, 0, 0 }, 1.9, out int gear));
            Assert.Equal(2, gear);
        }
    }
}
