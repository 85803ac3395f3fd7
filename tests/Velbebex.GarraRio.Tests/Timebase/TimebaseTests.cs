using System;
using System.Collections.Generic;
using System.Linq;
using NorleFen.Timebase;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.ViewModels.Timebase;
using Xunit;

namespace Velbebex.GarraRio.Tests.Timebase
{
    [Collection("Scope stand-in")]
    public class TimebaseTests
    {
        [Fact]
        public void TheChoicesRunIn125Steps_AndTheTimebaseSetsTheCapturesSamples()
        {
            using (var scope = new ScopeStandIn())
            {
                var controller = new DeviceController();
                controller.ScopeModel.Channels[0].Enabled = true;
                controller.Connect(scope.Device);
                var options = new TimebaseOptionsViewModel(controller);
                var choices = options.Collection.Choices;

                // The groups the view lays out: one a prefix, each a 1-2-5 series; a group that begins at a 2
                // is put one place on.
                Assert.Equal(new[] { EngineeringMagnitude.Nano, EngineeringMagnitude.Micro, EngineeringMagnitude.Milli, EngineeringMagnitude.Unit, EngineeringMagnitude.Kilo },
                    choices.GroupBy(choice => choice.EngineeringMagnitude).Select(group => group.Key).ToArray());
                Assert.Equal(new float[] { 1e-6f, 2e-6f, 5e-6f, 1e-5f, 2e-5f, 5e-5f, 1e-4f, 2e-4f, 5e-4f },
                    choices.Where(choice => choice.EngineeringMagnitude == EngineeringMagnitude.Micro).Select(choice => choice.Value));
                Assert.Equal("Unit_MicroSeconds", choices[6].GetUnitResourceString());
                Assert.Equal(1, choices.Skip(1).ToList().Return125Index());

                // 5 µs a division collects for 50 µs: 1000 samples at 20 MS/s, or 50 at a fixed 1 MS/s.
                options.Collection.Current = choices.Single(choice => choice.EngineeringMagnitude == EngineeringMagnitude.Micro && choice.GetValueString(1) == "5");
                Assert.Equal(5e-6, controller.ScopeModel.Timebase.TimePerDivision);
                Assert.Equal(new[] { 2e7, 1000 }, new[] { options.SampleRate, options.SampleCount });
                options.SampleMode = SampleMode.FixedSampleRate;
                options.FixedSampleRate = 1e6;
                Assert.Equal(50, options.SampleCount);
                var buffer = controller.Capture(TimeSpan.FromSeconds(5));
                Assert.Equal(new[] { 1e-6, 50 }, new[] { Math.Round(buffer.SampleInterval, 12), buffer.SampleCount });

                // A rate past the device's fastest is cut to it.
                options.FixedSampleRate = 1e12;
                Assert.Equal(scope.Device.TimeBase.RateLimits.High, options.SampleRate);

                // From 200 ms a division captures stream; a stream goes on from the buffer before when asked. Its 2 s
                // at the fastest rate are more samples than the device's memory holds: they are cut to what it holds.
                Assert.False(options.IsStreaming);
                options.Collection.Current = choices.Single(choice => choice.EngineeringMagnitude == EngineeringMagnitude.Milli && choice.GetValueString(1) == "200");
                options.StreamingPreviousBufferMode = StreamingPreviousBufferMode.ContinuePreviousBuffer;
                Assert.True(options.IsStreaming);
                Assert.Equal(scope.Device.TimeBase.CountLimits.High, options.SampleCount);
                Assert.Equal(StreamingPreviousBufferMode.ContinuePreviousBuffer, controller.ScopeModel.Timebase.StreamingPreviousBufferMode);
            }
        }
    }
}
