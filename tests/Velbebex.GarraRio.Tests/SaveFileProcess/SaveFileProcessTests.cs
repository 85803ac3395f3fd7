using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SaveAndSendServer;
using Velbebex.Devices.Tests;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.ScopeDisplay;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Xunit;

namespace Velbebex.GarraRio.Tests.SaveFileProcess
{
    [Collection("Scope stand-in")]
    public class SaveFileProcessTests
    {
        [Fact]
        public void SaveAndSend_SavesTheCaptureWithTheVehicleDetailsAndNotes_AndTheServerKeepsACopy()
        {
            // The scope input feeds one channel of 100 samples, rising from 0 to 0.99 at 1e-6
            // intervals, to the unit opened next.
            using (var folder = new TempFolder())
            using (var input = new ScopeInput(1e-6, new[] { Enumerable.Range(0, 100).Select(i => i / 100.0).ToArray() }))
            using (var unit = ScopeStandIn.OpenUnit())
            {
                var controller = new DeviceController();
                controller.ScopeModel.Channels[0].Enabled = true;
                controller.ScopeModel.Channels[0].Label = "BatteryVoltage";
                controller.ScopeModel.Timebase.SampleCount = 100;
                controller.Connect(unit);
                controller.Capture(TimeSpan.FromSeconds(5));

                var port = FreePort();
                var server = "http://127.0.0.1:" + port + "/";
                var settings = new SettingsStore(folder.File("GarraRio.Settings"));
                settings.SetValue("SaveAndSend.ServerAddress", server);
                var vehicle = new VehicleDetailsPropertiesViewModel { VehicleId = "WVWZZZ1KZ6W00000Q" };
                var process = new SaveFileProcessViewModel(controller, vehicle, settings) { Folder = folder.Path, FileName = "engine / idle" };

                // Mistakes lists the invalid fields by property name: the file name with its
                // slash, then the first vehicle id. The save-and-upload command cannot run with
                // them.
                Assert.Equal(new[] { "FileName", "VehicleId" }, process.Mistakes);
                Assert.False(process.SaveAndUploadCommand.CanExecute(null));

                process.FileName = "engine idle";
                vehicle.VehicleId = "WVWZZZ1KZ6W000001";
                process.Notes = "Rough idle when cold.";
                // The server lives only for the first save; disposing it before the second process
                // leaves nothing listening at the address.
                using (new FileServer(server, folder.File("server")))
                {
                    process.SaveAndUploadCommand.Execute(null);
                }

                Assert.Equal(SaveFileProcessState.SavedAndSent, process.State);
                Assert.Equal(folder.File("engine idle.pssx"), process.FilePath);
                // The server stores the upload under the same file name in its own folder, byte
                // for byte equal to the local file.
                Assert.Equal(File.ReadAllBytes(process.FilePath), File.ReadAllBytes(Path.Combine(folder.File("server"), "engine idle.pssx")));
                var header = new FileHeaderReader();
                using (var stream = File.OpenRead(process.FilePath))
                    header.Read(stream);
                Assert.Equal("WVWZZZ1KZ6W000001", header.Settings.GetString("Vehicle.VehicleId", null));
                Assert.Equal("BatteryVoltage", header.Settings.GetString("Channel.A.Label", null));
                Assert.Equal("Rough idle when cold.", header.Settings.GetString("Notes", null));
                Assert.Equal(process.FilePath, controller.Reactive.RecentFiles.First());

                // With the server gone, the file is saved and the send is reported as failed.
                var again = new SaveFileProcessViewModel(controller, vehicle, settings) { FileName = "second" };
                Assert.Equal(folder.Path, again.Folder);
                again.SaveAndUploadCommand.Execute(null);
                Assert.Equal(SaveFileProcessState.SendFailed, again.State);
                Assert.True(File.Exists(folder.File("second.pssx")));
            }
        }

        [Fact]
        public void SaveAndSend_KeepsTheNotesWrittenWithTheNotesTool()
        {
            using (var folder = new TempFolder())
            using (var main = new MainWindowUnderTest())
            {
                MadeCaptures.Load(main.Model);
                main.Press("Notes");
                main.ViewModel.MainViewportGrid.Members.OfType<NotesMemberHeaderViewModel>().Single().Notes.Text = "Misfire on cylinder 3.";
                main.Press("SaveFile");
                var process = (SaveFileProcessViewModel)main.ViewModel.LightboxContent;
                process.Folder = folder.Path;
                process.SaveAndUploadCommand.Execute(null);

                var header = new FileHeaderReader();
                using (var stream = File.OpenRead(process.FilePath))
                    header.Read(stream);
                Assert.Equal("Misfire on cylinder 3.", header.Settings.GetString("Notes", null));
            }
        }

        /// <summary>
        /// Asks the operating system for a free loopback port by listening on port 0, reads the
        /// port it was given, and releases it for the file server.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
