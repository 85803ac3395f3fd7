using System.Linq;
using Velbebex.Measurements;
using Xunit;

namespace Velbebex.GarraRio.Tests.Measurements
{
    public class MeasurementCalculatorTests
    {
        [Fact]
        public void AFlatLineHasNoEdges_AndAnEdgeCutOffByTheBufferIsLeftOut()
        {
            var flat = Enumerable.Repeat(1.0, 100).ToArray();
            Assert.True(double.IsNaN(MeasurementCalculator.Calculate(MeasurementType.Frequency, flat, 1e-6)));
            Assert.True(double.IsNaN(MeasurementCalculator.Calculate(MeasurementType.RiseTime, flat, 1e-6)));
            Assert.Equal(0, MeasurementCalculator.Calculate(MeasurementType.AcRms, flat, 1e-6));

            // The buffer starts inside a rising edge (already past 10 %): only the whole edge 100 samples on counts;
            // a buffer with one rising edge has no cycle.
            var wave = TestWaveforms.Trapezoid(205, 100, 2).Skip(3).ToArray();
            Assert.Equal(8e-6, MeasurementCalculator.Calculate(MeasurementType.RiseTime, wave, 1e-6), 12);
            Assert.True(double.IsNaN(MeasurementCalculator.Calculate(MeasurementType.CycleTime, wave.Take(100).ToArray(), 1e-6)));
        }
    }
}
