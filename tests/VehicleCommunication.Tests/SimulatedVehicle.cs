using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Xunit;

namespace VehicleCommunication.Tests
{
    /// <summary>
    /// The vehicle the interface stand-ins answer for (stubs/native/vehicle.h), and the interfaces
    /// installed the way the program looks them up: the J2534 entry and the D-PDU API root file in
    /// (Mono's) registry, the RP1210 files in the Windows folder, the ELM327 on a serial port.
    /// </summary>
    public sealed class SimulatedVehicle : IDisposable
    {
        public const string Vin = "1M8GDM9AXKP042788";
        public const double Rpm = 1726;
        public const double SpeedKph = 88;
        public const string J2534Name = "Velbebex Sim"; // as vehicle-interfaces-setup.sh registers it
        /// <summary>Mono lists serial ports by their /dev/ttyUSB* names; creating the link needs root.</summary>
        public const string ElmPort = "/dev/ttyUSBsim";

        private readonly Process elmResponder;

        public SimulatedVehicle()
        {
            Folder = Path.Combine(Path.GetTempPath(), "vehicle-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var input = Path.Combine(Folder, "vehicle.txt");
            File.WriteAllText(input, $"rpm={Rpm}\nspeed={SpeedKph}\nvin={Vin}\nbattery=12.6\n");
            Environment.SetEnvironmentVariable("VELBEBEX_VEHICLE_INPUT", input);

            // The RP1210 master and vendor files, and the vendor library, as 023's build installs them.
            Environment.SetEnvironmentVariable("VELBEBEX_WINDIR", Path.Combine(OutputFolder, "rp1210"));

            // Mono keeps HKEY_LOCAL_MACHINE in files under MONO_REGISTRY_PATH; the setup step registers the
            // J2534 library and the D-PDU API root file there.
            var registry = Path.Combine(Folder, "registry");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Process.Start(new ProcessStartInfo("sh", $"\"{Path.Combine(OutputFolder, "vehicle-interfaces-setup.sh")}\" \"{OutputFolder}\"")
            {
                UseShellExecute = false
            }).WaitForExit();

            // The ELM327 responder behind a pseudo-terminal (a link left by a killed run is removed first).
            File.Delete(ElmPort);
            elmResponder = Process.Start(new ProcessStartInfo("socat", $"pty,rawer,link={ElmPort} EXEC:{Path.Combine(OutputFolder, "elm327sim")}")
            {
                UseShellExecute = false
            });
            for (int i = 0; i < 50 && !File.Exists(ElmPort); i++)
            {
                Thread.Sleep(100);
            }
        }

        public static string OutputFolder => AppDomain.CurrentDomain.BaseDirectory;

        public string Folder { get; }

        public void Dispose()
        {
            // SIGTERM lets socat remove its link.
            Process.Start("kill", "-TERM " + elmResponder.Id).WaitForExit();
            elmResponder.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Vehicle")]
    public class VehicleCollection : ICollectionFixture<SimulatedVehicle>
    {
    }

    /// <summary>
    /// Listens to a VciCommunicationHandler the way 016's TachController does.
    /// </summary>
    public sealed class HandlerListener : IVciCommunicationHandlerListener, IVciStateMachineStateListener, IJ1939Listener
    {
        private readonly object gate = new object();

        public readonly List<VciStateMachineState> States = new List<VciStateMachineState>();
        public readonly Dictionary<string, IObdiiPidLowerRequest> Values = new Dictionary<string, IObdiiPidLowerRequest>();
        public readonly List<RP1210.J1939Messages.Received.ReceivedJ1939Message> J1939Messages = new List<RP1210.J1939Messages.Received.ReceivedJ1939Message>();
        public string Vin = string.Empty;
        public string DeviceName;

        public void VciDeviceNameChanged(string name) { lock (gate) DeviceName = name; }

        public void VehicleIdentificationNumberChanged(string vin) { lock (gate) Vin = vin; }

        public void NewPidValueReceived(IObdiiPidLowerRequest request) { lock (gate) Values[((ObdiiBase<double>)request).Name] = request; }

        public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest request) { }

        public void CapturingListUpdated() { }

        public void VciStateMachineStateChanged(VciStateMachineState state) { lock (gate) States.Add(state); }

        public void J1939MessageUpdate(RP1210.J1939Messages.Received.ReceivedJ1939Message message) { lock (gate) J1939Messages.Add(message); }

        /// <summary>Polls until the condition holds (read under the listener's lock) or the time is up.</summary>
        public bool WaitFor(Func<HandlerListener, bool> condition, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                lock (gate)
                {
                    if (condition(this)) return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
