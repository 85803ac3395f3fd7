/*
 * Captures three times from ScopeStandIn through a DeviceController. It checks which buffers are
 * kept and compares the first capture's samples with the unit's own input signal.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Reactive.Enums;
using Xunit;

namespace Velbebex.GarraRio.Tests
{
    [Collection("Scope stand-in")]
    public class CaptureTests
    {
        [Fact]
        public void CaptureOnTheStandIn_FillsABufferWithTheInput_AndTheBuffersKeepTheNewest()
        {
            using (var scope = new ScopeStandIn())
            {
                var controller = new DeviceController();
                var model = controller.ScopeModel;
                ScopeStandIn.SetUp(model);
                // With room for two buffers, the third capture pushes out the first, leaving the
                // second and third.
                model.Timebase.BufferCount = 2;
                controller.Connect(scope.Device);
                Assert.Equal(DeviceInstanceState.Opened, model.State);

                var first = controller.Capture(TimeSpan.FromSeconds(5));
                var second = controller.Capture(TimeSpan.FromSeconds(5));
                var third = controller.Capture(TimeSpan.FromSeconds(5));

                Assert.Equal(DeviceInstanceState.Opened, model.State);
                Assert.Same(model.Waveform, controller.LoadedWaveform);
                Assert.Equal(new[] { second, third }, model.Waveform.Buffers);

                Assert.Equal(ScopeStandIn.Interval, first.SampleInterval, 12);
                // Sample 500 of 1000 is the trigger, so the expected value for sample k is the
                // input k - 500 samples after the rising edge.
                Assert.Equal(500, first.TriggerIndex);
                Assert.Equal(new[] { "A", "B" }, first.Channels.Select(channel => channel.Name));
                AssertSamples(first.Channels[0].Samples, k => scope.AfterRisingEdge(0, k - 500), 2);
                // B comes through the x10 probe: ten times the volts at the input.
                AssertSamples(first.Channels[1].Samples, k => 10 * scope.AfterRisingEdge(1, k - 500), 50);
            }
        }

        /// <summary>
        /// Each sample equals the expected value to within one ADC count of the range.
        /// </summary>
        private static void AssertSamples(double[] actual, Func<int, double> expected, double fullScale)
        {
            Assert.Equal(1000, actual.Length);
            // One ADC count is fullScale / 32767, widened by 1%. For A's 2 V range that is about
            // 6.16e-5 V, and for B's 50 V range about 1.54e-3 V.
            var tolerance = fullScale / 32767 * 1.01;
            for (var k = 0; k < actual.Length; k++)
                Assert.True(Math.Abs(actual[k] - expected(k)) <= tolerance, $"sample {k}: {actual[k]}, expected {expected(k)}");
        }
    }
}
