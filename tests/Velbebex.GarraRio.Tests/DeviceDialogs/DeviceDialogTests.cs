/*
 * Tests device handling through DeviceController: selecting and opening a unit from the connect
 * dialog, and detecting a lost unit with DeviceConnectionMonitor. It also covers reconnecting when
 * the same serial number turns up, giving the unit up when the lost dialog is dismissed, and
 * reading the unit's details in the about box. Each test feeds the unit through a ScopeInput of
 * 100 zero samples at 1 µs, which is declared first and so disposed last. VELBEBEX_SCOPE_UNPLUGGED
 * makes the unit stop answering. It is always cleared in a finally block, because environment
 * variables are process-wide.
 */
using System;
using Velbebex.Devices.Tests;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.Dialogs;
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
                // Listening starts before the dialog opens, so units added to FoundDevices
                // afterwards show up in its list.
                controller.ListenForDevices();
                main.Press("ConnectDevice");
                var selection = Assert.IsType<DeviceSelectionViewModel>(main.ViewModel.LightboxContent);
                selection.RefreshCommand.Execute(null);
                // Refreshing lists nothing, because no unit is found on its own; only the one
                // added to FoundDevices below appears.
                Assert.Empty(selection.Devices);

                // The stand-in's unit, opened through 015's device class, handed over as a unit found.
                controller.FoundDevices.Add(unit);
                var item = Assert.Single(selection.Devices);
                // A unit that has only been found stays Closed until OpenDevice runs.
                Assert.Equal(DeviceInstanceState.Closed, item.DeviceState);
                Assert.Equal("SIM01/00001", item.SerialNumber);

                // Opening makes the unit the controller's device, records it as OpenedDevice and
                // closes the lightbox.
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

                // While the unit answers, a check shows nothing.
                monitor.Check();
                Assert.Empty(dialogs.Shown);

                Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", "1");
                try
                {
                    // The second check finds the unit already missing and shows no second dialog.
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
                // A unit with the same serial number moves the dialog to Reconnected, disposes the
                // dialog and becomes the controller's device.
                controller.FoundDevices.Add(found);

                Assert.Equal(DeviceRecoveryStage.Reconnected, dialog.Stage);
                Assert.True(dialog.IsDisposed);
                Assert.Same(found, controller.Device);
                Assert.Equal(DeviceInstanceState.Opened, controller.ScopeModel.State);
                // This unit is not held in a using block, so it is disposed here.
                found.Dispose();
            }
        }

        [Fact]
        public void DeviceLost_DismissedFromTheLightbox_GivesUpTheLostUnit()
        {
            using (var input = new ScopeInput(1e-6, new[] { new double[100] }))
            using (var main = new MainWindowUnderTest())
            {
                main.Controller.Connect(ScopeStandIn.OpenUnit());
                var monitor = new DeviceConnectionMonitor(main.Controller, main.ViewModel.ShowLightbox);
                Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", "1");
                try
                {
                    monitor.Check();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_UNPLUGGED", null);
                }

                Assert.IsType<DeviceLostViewModel>(main.ViewModel.LightboxContent);

                // A click beside the dialog or Escape.
                main.ViewModel.CloseLightbox.Execute(null);

                // Closing the lightbox while the lost dialog is shown drops the device and returns
                // the model to None.
                Assert.Null(main.Controller.Device);
                Assert.Equal(DeviceInstanceState.None, main.Model.State);
            }
        }

        [Fact]
        public void AboutBox_ReadsTheUnitsDetailsFromItsDriver()
        {
            // Without a connected unit, the about box reports Connected as false.
            Assert.False(new AboutBoxViewModel(new DeviceController()).Connected);

            using (var input = new ScopeInput(1e-6, new[] { new double[100] }))
            using (var unit = ScopeStandIn.OpenUnit())
            {
                var controller = new DeviceController();
                controller.Connect(unit);

                var about = new AboutBoxViewModel(controller);

                Assert.True(about.Connected);
                Assert.Equal("SIM01/00001", about.SerialNumber);
                // The serial number and version string come from the unit's driver.
                Assert.Equal("2.1.0.0", about.DriverVersion);
                // The stand-in's driver gives no USB version, calibration date or hardware version.
                Assert.False(about.HasExtendedInfo);
            }
        }
    }
}
