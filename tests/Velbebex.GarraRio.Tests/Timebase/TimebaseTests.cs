using System;
using System.ComponentModel;
using System.Linq;
using NorleFen.Timebase;
using Velbebex.Devices;
using Velbebex.GarraRio.Reactive;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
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
            using (var main = new MainWindowUnderTest())
            {
                var controller = main.Controller;
                var options = OpenPanel(scope, main);
                var choices = options.Collection.Choices;

                // 1-2-5 steps, 10 ns to 5 ks a division.
                Assert.Equal(36, choices.Count);
                Assert.Equal(new[] { 1e-8f, 2e-8f, 5e-8f, 1e-7f }, choices.Take(4).Select(choice => choice.Value));
                Assert.Equal(5000f, choices.Last().Value);

                // 5 µs a division collects for 50 µs: 1000 samples at 20 MS/s, or 50 at a fixed 1 MS/s.
                options.Collection.Current = choices.Single(choice => Math.Abs(choice.Value / 5e-6 - 1) < 1e-6);
                Assert.Equal(5e-6, controller.ScopeModel.Timebase.TimePerDivision);
                Assert.Equal(new[] { 2e7, 1000 }, new[] { options.SampleRate, options.SampleCount });
                options.SampleMode = SampleMode.SampleRate;
                options.FixedSampleRate = 1e6;
                Assert.Equal(50, options.SampleCount);
                var buffer = controller.Capture(TimeSpan.FromSeconds(5));
                Assert.Equal(new[] { 1e-6, 50 }, new[] { Math.Round(buffer.SampleInterval, 12), buffer.SampleCount });

                // A rate past the device's fastest is cut to it.
                options.FixedSampleRate = 1e12;
                Assert.Equal(scope.Device.TimeBase.RateLimits.High, options.SampleRate);

                // From 200 ms a division captures stream; the model keeps the previous-buffer mode chosen. Its 2 s
                // at the fastest rate are more samples than the device's memory holds: they are cut to what it holds.
                Assert.False(options.IsStreaming);
                options.Collection.Current = choices.Single(choice => Math.Abs(choice.Value / 0.2 - 1) < 1e-6);
                options.StreamingPreviousBufferMode = StreamingPreviousBufferMode.ContinuePreviousBuffer;
                Assert.True(options.IsStreaming);
                Assert.Equal(scope.Device.TimeBase.CountLimits.High, options.SampleCount);
                Assert.Equal(StreamingPreviousBufferMode.ContinuePreviousBuffer, controller.ScopeModel.Timebase.StreamingPreviousBufferMode);
            }
        }

        [Fact]
        public void TheSampleModesButton_SetsTheTimebasesSampleMode()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.ViewModel.ToolbarTray.Timebase.ShowPanel.Execute(null);
                var options = (TimebaseOptionsViewModel)((TimebaseOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).Options;

                // A button clicked sets its name, which the two-way binding turns into the view model's sample mode.
                var name = options.SampleModes.Last();
                options.SampleMode = (SampleMode)TypeDescriptor.GetConverter(typeof(SampleMode)).ConvertFrom(name);
                Assert.Equal(SampleMode.SampleRate, main.Model.Timebase.SampleMode);
            }
        }

        [Fact]
        public void ATimebaseThatStreams_CapturesThroughTheStream()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                var controller = main.Controller;
                var options = OpenPanel(scope, main);

                // 200 ms a division streams for 2 s; at a fixed 10 kS/s a value is taken every 100 samples of the file.
                options.Collection.Current = options.Collection.Choices.Single(choice => Math.Abs(choice.Value / 0.2 - 1) < 1e-6);
                options.SampleMode = SampleMode.SampleRate;
                options.FixedSampleRate = 1e4;
                var buffer = controller.Capture(TimeSpan.FromSeconds(10));

                Assert.Equal(CaptureModes.Streaming, scope.Device.CaptureMode);
                Assert.Equal(new[] { 1e-4, 20000, 0 }, new[] { Math.Round(buffer.SampleInterval, 12), buffer.SampleCount, buffer.TriggerIndex });
                var tolerance = controller.ScopeModel.Channels[0].RangeInVolts / 32767 * 1.01;
                for (var k = 0; k < buffer.SampleCount; k++)
                    Assert.Equal(scope.AfterRisingEdge(0, 100 * k - 100), buffer.Channels[0].Samples[k], tolerance);
            }
        }

        /// <summary>
        /// The panel the timebase toolbar opens, over the controller the start makes, with A on and the stand-in connected.
        /// </summary>
        private static TimebaseOptionsViewModel OpenPanel(ScopeStandIn scope, MainWindowUnderTest main)
        {
            main.Controller.ScopeModel.Channels[0].Enabled = true;
            main.Controller.Connect(scope.Device);
            main.ViewModel.ToolbarTray.Timebase.ShowPanel.Execute(null);
            return (TimebaseOptionsViewModel)((TimebaseOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).Options;
        }
    }
}
