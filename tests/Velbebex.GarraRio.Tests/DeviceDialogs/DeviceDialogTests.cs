using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbebex.Devices.Tests;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.Overvoltage;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Xunit;

namespace Velbebex.GarraRio.Tests.DeviceDialogs
{
    [Collection("Scope stand-in")]
    public class DeviceDialogTests
    {
        [Fact]
        public void DeviceSelection_FromItsTool_FindsNoUnitPastTheDriversSignatureCheck_AndOpensTheUnitHandedOver()
        {
            using (var input = new ScopeInput(1e-6, new[] { new double[100] }))
            using (var unit = ScopeStandIn.OpenUnit())
            using (var main = new MainWindowUnderTest())
            {
                var controller = main.Controller;
                controller.ListenForDevices();
                main.ViewModel.ToolsPanel.Tools.Single(tool => tool.Key == "ConnectDevice").PressButton.Execute(null);
                var selection = Assert.IsType<DeviceSelectionViewModel>(main.ViewModel.LightboxContent);
                selection.RefreshCommand.Execute(null);
                Assert.Empty(selection.Devices);

                // The stand-in's unit, opened through 015's device class, handed over as a unit found.
                controller.FoundDevices.Add(unit);
                var item = Assert.Single(selection.Devices);
                Assert.Equal(DeviceInstanceState.Closed, item.DeviceState);
                Assert.Equal("SIM01/00001", item.SerialNumber);

                item.OpenDevice.Execute(null);

                Assert.Same(unit, controller.Device);
                Assert.Equal(DeviceInstanceState.Opened, controller.ScopeModel.State);
                Assert.Same(item, selection.OpenedDevice);
                Assert.False(main.ViewModel.IsLightboxOpen);
            }
        }

        [Fact]
        public void DeviceLost_ShownWhenTheUnitStopsAnswering_ReconnectsWhenTheSameUnitIsFoundAgain()
        {
            using (var input = new ScopeInput(1e-6, new[] { new double[100] }))
            {
                var lost = ScopeStandIn.OpenUnit();
                var controller = new DeviceController();
                controller.Connect(lost);
                var dialogs = new DialogServiceStandIn();
                var monitor = new DeviceConnectionMonitor(controller, dialogs.Show);

                monitor.Check();
                Assert.Empty(dialogs.Shown);

                Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", "1");
                try
                {
                    monitor.Check();
                    monitor.Check();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", null);
                }

                var dialog = Assert.IsType<DeviceLostViewModel>(Assert.Single(dialogs.Shown));
                Assert.Equal(DeviceInstanceState.Missing, controller.ScopeModel.State);
                Assert.Equal(DeviceRecoveryStage.Searching, dialog.Stage);
                Assert.Equal("SIM01/00001", dialog.SerialNumber);

                // The unit is plugged in again and opened afresh.
                var found = ScopeStandIn.OpenUnit();
                controller.FoundDevices.Add(found);

                Assert.Equal(DeviceRecoveryStage.Reconnected, dialog.Stage);
                Assert.True(dialog.IsDisposed);
                Assert.Same(found, controller.Device);
                Assert.Equal(DeviceInstanceState.Opened, controller.ScopeModel.State);
                found.Dispose();
            }
        }

        [Fact]
        public async Task ZeroOffset_SetsEachChannelsOffsetToCancelWhatItReadsWithNoSignal_AndCancelOnTheResultsPutsThemBack()
        {
            using (var input = new ScopeInput(1e-6, new[] { Enumerable.Repeat(0.05, 1000).ToArray(), Enumerable.Repeat(-0.2, 1000).ToArray() }))
            using (var unit = ScopeStandIn.OpenUnit())
            {
                var controller = new DeviceController();
                var model = controller.ScopeModel;
                model.Channels[0].Enabled = true;
                model.Channels[0].Range = 1;
                model.Channels[1].Enabled = true;
                model.Channels[1].Range = 1;
                model.Channels[1].Offset = 0.3;
                model.Timebase.SampleRate = 1e6;
                model.Timebase.SampleCount = 500;
                model.Trigger.Source = "A";
                controller.Connect(unit);

                var confirmation = new ZeroOffsetConfirmationViewModel(controller);
                await confirmation.Run();

                Assert.True(confirmation.HasFinished);
                Assert.Null(confirmation.Error);
                Assert.Equal("A", model.Trigger.Source);
                Assert.Equal(new[] { "A", "B" }, confirmation.Results.Select(result => result.ChannelName));
                var tolerance = 1.0 / 32767 * 1.01;
                Assert.InRange(model.Channels[0].Offset, -0.05 - tolerance, -0.05 + tolerance);
                Assert.InRange(model.Channels[1].Offset, 0.2 - tolerance, 0.2 + tolerance);

                var results = new ZeroOffsetResultsViewModel(model, confirmation.Results);
                results.Cancel.Execute(null);

                Assert.True(results.HasFinished);
                Assert.Equal(0, model.Channels[0].Offset);
                Assert.Equal(0.3, model.Channels[1].Offset);
            }
        }

        [Fact]
        public void ProbeMismatch_FindsTheChannelsExpectingAnotherProbe_AndTakesTheProbesFound()
        {
            var model = new DeviceController().ScopeModel;
            model.Channels[0].Enabled = true;
            model.Channels[1].Enabled = true;
            model.Channels[1].ProbeName = "x10";
            model.Channels[1].ProbeScaling = 10;
            model.Channels[2].ProbeName = "x10";

            var dialog = new ProbeMismatchDialogViewModel(model, new Dictionary<string, string> { ["B"] = "x1" });

            Assert.True(dialog.HasMismatch);
            Assert.Equal(new[] { ProbeMatchItemState.Matched, ProbeMatchItemState.NotMatched, ProbeMatchItemState.NotRequired, ProbeMatchItemState.NotRequired },
                dialog.Items.Select(item => item.State).ToArray());

            dialog.UseFoundProbes.Execute(null);

            Assert.Equal("x1", model.Channels[1].ProbeName);
            Assert.Equal(1, model.Channels[1].ProbeScaling);
            Assert.Equal("x10", model.Channels[2].ProbeName);
            Assert.False(dialog.HasMismatch);
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void Overvoltage_TrippedChannelsStayOffUntilTheUserResetsThem()
        {
            var model = new DeviceController().ScopeModel;
            model.Channels[0].Enabled = true;
            model.Channels[1].Enabled = true;

            var cancelled = new OvervoltageResetConfirmationViewModel(model, new[] { "B" });
            Assert.False(model.Channels[1].Enabled);
            cancelled.Cancel.Execute(null);
            Assert.False(model.Channels[1].Enabled);

            var reset = new OvervoltageResetConfirmationViewModel(model, new[] { "A", "B" });
            reset.Reset.Execute(null);

            Assert.True(model.Channels[0].Enabled);
            Assert.True(model.Channels[1].Enabled);
            Assert.True(reset.HasFinished);
        }

        [Fact]
        public void AboutBox_ReadsTheUnitsDetailsFromItsDriver()
        {
            Assert.False(new AboutBoxViewModel(new DeviceController()).Connected);

            using (var input = new ScopeInput(1e-6, new[] { new double[100] }))
            using (var unit = ScopeStandIn.OpenUnit())
            {
                var controller = new DeviceController();
                controller.Connect(unit);

                var about = new AboutBoxViewModel(controller);

                Assert.True(about.Connected);
                Assert.Equal("SIM01/00001", about.SerialNumber);
                Assert.Equal("2.1.0.0", about.DriverVersion);
                // The stand-in's driver gives no USB version, calibration date or hardware version.
                Assert.False(about.HasExtendedInfo);
            }
        }
    }
}
