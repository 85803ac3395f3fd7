using System;
using Velbebex.GarraRio.Spectrum;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Spectrum;
using Xunit;

namespace Velbebex.GarraRio.Tests.Spectrum
{
    public class SpectrumTests
    {
        [Fact]
        public void TheSpectrumOfAChannel_FollowsTheWindowAndBinCountOffered()
        {
            // As the program's start registers them: the maths classes over the picoipp stand-in.
            MeasurementsRegistrations.RegisterMaths();
            var controller = new DeviceController();
            var spectrum = new SpectrumViewModel(controller) { Channel = "B", YAxisScale = SpectrumAxisScale.Linear };
            // B: 1 V at 62.5 kHz (16 samples a period), bin 64 of 512 bins of 976.5625 Hz.
            controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1024, 8, 1), TestWaveforms.Sine(1024, 16, 1)));
            spectrum.BinCount = 512;

            foreach (var window in spectrum.WindowFunctions)
            {
                spectrum.WindowFunction = window;
                Assert.Equal(64, spectrum.Result.PeakBin);
                Assert.Equal(62500, spectrum.Result.FrequencyAt(64), 6);
                Assert.Equal(1 / Math.Sqrt(2), spectrum.Values[64], 3);
            }

            Assert.Equal(1.024e-3, spectrum.CollectionTime, 12);
            spectrum.YAxisScale = SpectrumAxisScale.Logarithmic;
            Assert.Equal("dBV", spectrum.ValueUnit);
            Assert.Equal(-3.01, spectrum.Values[64], 2);
            Assert.Throws<ArgumentOutOfRangeException>(() => spectrum.BinCount = 500);
            Assert.Equal(512, spectrum.BinCount);
        }
    }
}
