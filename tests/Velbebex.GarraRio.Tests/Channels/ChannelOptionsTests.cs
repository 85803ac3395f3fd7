using System;
using System.Linq;
using System.Threading;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.ViewModels.MainView.Properties.Channels;
using Xunit;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.GarraRio.Tests.Channels
{
    [Collection("Scope stand-in")]
    public class ChannelOptionsTests
    {
        [Fact]
        public void AChannelsOptionsPanel_SetsRangeProbeAndFilter_AndTheCaptureReadsThem()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                // Channel A's entry in the properties sheet opens its panel, whose tabs show A's options.
                main.ViewModel.PropertiesSheet.ChannelProperties.Items.Cast<ChannelPropertiesViewModel>().First().ShowOptions.Execute(null);
                var a = Assert.IsType<ChannelOptionsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
                var controller = main.Controller;
                var settings = controller.ScopeModel.Channels[0];

                a.Enabled = true;
                a.Coupling = ChannelCouplings.AC;
                a.Range = 2;
                Assert.True(settings.Enabled);
                Assert.Equal(ChannelCouplings.AC, settings.Coupling);
                a.Coupling = ChannelCouplings.DC;
                var channels = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ChannelOptionsPanelViewModel>();
                Assert.True(channels.ChannelGroups[0].Enabled);
                Assert.Equal("\u00B12 V", channels.ChannelGroups[0].RangeText);

                // The x10 probe from the list: its ranges run ten times higher.
                a.Probe.BuiltIn.Children.Single(child => child.Name == "x10").Select.Execute(null);
                Assert.Equal(10, settings.ProbeScaling);
                Assert.Equal(new[] { 0.5, 1000 }, new[] { a.Ranges.First().Range, a.Ranges.Last().Range });
                Assert.True(a.Probe.BuiltIn.IsSelected);

                // A custom pressure probe: 0 V reads 0 bar, 5 V reads 100 bar; its 5000 bar range would need 250 V.
                var editor = a.Probe.ManageProbes;
                a.Probe.Custom.NewProbe.Execute(null);
                editor.Name = "Pressure";
                editor.Unit = "bar";
                editor.UseTable = true;
                editor.Table.Rows[0].Input = "5";
                editor.Table.Rows[0].Output = "100";
                editor.Table.RebuildTableRows.Execute(null);
                editor.Table.Rows[1].Input = "0";
                editor.Table.Rows[1].Output = "0";
                editor.Table.RebuildTableRows.Execute(null);
                editor.AutoRanges = false;
                editor.AddRange.Execute("100");
                editor.AddRange.Execute("5000");
                editor.Save.Execute(null);

                Assert.Null(editor.Error);
                Assert.Equal("Pressure", a.Probe.Probe.Name);
                var pressure = a.Probe.Custom.Children.Single(child => child.IsSelected);
                Assert.Equal("Pressure", pressure.Name);
                Assert.Equal(new[] { true, false }, a.Ranges.Select(range => range.IsAvailable));
                Assert.False(a.Ranges[1].Select.CanExecute(null));
                Assert.Throws<ArgumentOutOfRangeException>(() => a.Range = 5000);
                Assert.Equal(100, a.Range);
                Assert.Equal(5, settings.RangeInVolts, 9);

                // Edited so that its reading falls as the input rises, the probe is not saved again.
                pressure.Edit.Execute(null);
                editor.Table.Rows[1].Output = "-5";
                Assert.Null(editor.SaveProbe());
                Assert.NotNull(editor.Error);
                Assert.Equal(100, a.Probe.Custom.Children.Single().Probe.ToProbeUnits(5), 9);

                // The capture, untriggered from the input's start, reads the square wave of A (0 and 1 V, rising
                // at sample 100 of each 200) through the table: 0 and 20 bar.
                controller.Connect(scope.Device);
                var buffer = controller.Capture(TimeSpan.FromSeconds(5));
                var samples = buffer.Channels[0];
                Assert.Equal("bar", samples.Unit);
                for (var k = 0; k < samples.Samples.Length; k++)
                    Assert.Equal(20 * scope.AfterRisingEdge(0, k - 100), samples.Samples[k], 1);

                // The DSP tab's low-pass filter, at a cut-off whose time constant is one sample, halves each step.
                a.LowPassFilter = true;
                a.LowPassFilterFrequency = 1 / (2 * Math.PI * buffer.SampleInterval);
                Assert.True(settings.LowPassFilter);
                Assert.Contains(controller.Capture(TimeSpan.FromSeconds(5)).Channels[0].Samples, sample => Math.Abs(sample - 10) < 0.1);
            }
        }

        [Fact]
        public void TheOffsetTyped_MovesTheReadings_AndTheZeroOffsetButton_SetsTheOffsetThatCancelsWhatACaptureReads()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                // The offset typed in A's box moves its readings: the square wave (0 and 1 V) averages 0.75 V.
                var a = ChannelA(main, scope);
                a.AnalogOffsetNumber = new EngineeringNumber(0.25f, EngineeringUnit.Volts);
                Assert.Equal(0.75, main.Controller.Capture(TimeSpan.FromSeconds(5)).Channels[0].Samples.Average(), 2);

                // Cancel in the confirmation: nothing is measured, the offset stays.
                main.Dialogs.User = dialog => ((ZeroOffsetConfirmationViewModel)dialog).Cancel.Execute(null);
                a.ZeroOffset.Execute(null);
                Assert.Equal(0.25, a.AnalogOffset);

                // Continue: A reads 0.75 V on average with the offset then set, so -0.5 V cancels it; the results
                // show what was set, and the same input now reads 0 V on average.
                main.Dialogs.User = dialog =>
                {
                    if (dialog is ZeroOffsetConfirmationViewModel confirmation)
                    {
                        confirmation.Continue.Execute(null);
                        Assert.True(SpinWait.SpinUntil(() => confirmation.HasFinished, TimeSpan.FromSeconds(20)));
                    }
                };
                a.ZeroOffset.Execute(null);
                var results = Assert.IsType<ZeroOffsetResultsViewModel>(main.Dialogs.Shown.Last()).Results;
                Assert.Equal(new[] { "A", "B" }, results.Select(result => result.ChannelName));
                Assert.Equal(0.25, results[0].PreviousOffset);
                Assert.Equal(-0.5, a.AnalogOffset, 2);
                Assert.Equal(0, main.Controller.Capture(TimeSpan.FromSeconds(5)).Channels[0].Samples.Average(), 2);
            }
        }

        [Fact]
        public void AChannelsPanel_ShowsTheFrequencyCountedOnEachCapture()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                var a = ChannelA(main, scope);
                Assert.Equal(MeasurementLozengeViewModel.NoValueText, a.FrequencyText);

                // A's square wave: 200 samples of a microsecond a period.
                main.Controller.Capture(TimeSpan.FromSeconds(5));
                Assert.Equal("5 kHz", a.FrequencyText);
            }
        }

        [Fact]
        public void ResetConfig_TakesTheProbeAndTheOptionsChosenOffTheChannels()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                var a = ChannelA(main, scope);
                a.Probe.BuiltIn.Children.Single(child => child.Name == "x10").Select.Execute(null);
                a.Invert = true;

                main.Press("ResetConfig");
                a.Enabled = true;

                // A's square wave as the x1 input reads it, not inverted: 0 and 1 V.
                var samples = main.Controller.Capture(TimeSpan.FromSeconds(5)).Channels[0].Samples;
                Assert.Equal(0, samples.Min(), 1);
                Assert.Equal(1, samples.Max(), 1);
            }
        }

        [Fact]
        public void ASetupOpened_ScalesTheNextCaptureThroughTheProbesItsHeaderNames_KnownOrNot()
        {
            using (var folder = new TempFolder())
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                var a = ChannelA(main, scope);
                var settings = main.Model.GetSettings();
                settings.Set("Channel.A.ProbeName", "clamp-z");
                settings.Set("Channel.A.ProbeScaling", 5.0);
                settings.Set("Channel.A.ProbeUnit", "A");
                settings.Set("Channel.A.Range", 10.0);
                settings.Set("Channel.B.ProbeName", "x1");
                main.OpenSetup(settings, folder.File("setup.pssettings"));

                // A's square wave (0 and 1 V) through the probe the program does not know, by the header's
                // scaling: 0 and 5 A; B's sine of 0.4 V through the x1 input, not the x10 probe set before.
                var capture = main.Controller.Capture(TimeSpan.FromSeconds(5));
                Assert.Equal(5, capture.Channels[0].Samples.Max(), 1);
                Assert.Equal(0.4, capture.Channels[1].Samples.Max(), 1);
                Assert.Equal("A", a.Unit);
                Assert.Equal(10, a.Ranges.Single(range => range.IsSelected).Range);
            }
        }

        [Fact]
        public void TheChannelsSamplesAreInvertedFilteredAndResolutionEnhanced()
        {
            var settings = new ChannelSettings("A") { Invert = true, ResolutionEnhancement = 1 };
            var step = new double[] { 0, 0, 0, 0, 4, 4, 4, 4 };

            // Four samples (two before, one after) are averaged for each: the inverted step spreads over them.
            AssertSamples(new double[] { 0, 0, 0, -1, -2, -3, -4, -4 }, settings.Process(step, 1e-6));

            // A first-order low-pass at 1 / (2 pi) Hz with a sample a second: each sample moves half way.
            settings = new ChannelSettings("A") { LowPassFilter = true, LowPassFilterFrequency = 1 / (2 * Math.PI) };
            AssertSamples(new double[] { 0, 2, 3, 3.5 }, settings.Process(new double[] { 0, 4, 4, 4 }, 1));
        }

        /// <summary>Channel A's options, opened from its entry in the properties sheet, on the stand-in set up and connected.</summary>
        private static ChannelOptionsViewModel ChannelA(MainWindowUnderTest main, ScopeStandIn scope)
        {
            ScopeStandIn.SetUp(main.Model);
            main.Controller.Connect(scope.Device);
            main.ViewModel.PropertiesSheet.ChannelProperties.Items.Cast<ChannelPropertiesViewModel>().First().ShowOptions.Execute(null);
            return Assert.IsType<ChannelOptionsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
        }

        private static void AssertSamples(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (var i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 9);
        }
    }
}
