using System.Linq;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Xunit;

namespace VehicleCommunication.Tests
{
    [Collection("Vehicle")]
    public class DetectionTests
    {
        [Fact]
        public void DetectVehicleCommunicationInterfaces_FindsTheRp1210DeviceThePassThruEntryAndTheElmPort()
        {
            var vcis = VciDetector.DetectVehicleCommunicationInterfaces();

            // RP1210 devices come first, then J2534 entries, then serial ports.
            var rp1210 = Assert.IsType<Rp1210VehicleCommunicationInterface>(vcis[0]);
            Assert.Equal("Simulated J1939 Link (RP1210)", rp1210.DisplayName);
            Assert.Equal(new[] { "J1939" }, rp1210.SelectableProtocols);
            Assert.EndsWith("/rp1210/SIMJ1939.dll", rp1210.DriverDllFilename);

            var j2534 = Assert.IsType<J2534VehicleCommunicationInterface>(vcis[1]);
            Assert.Equal(SimulatedVehicle.J2534Name + " (J2534 Pass-Thru)", j2534.DisplayName);
            Assert.Equal("Velbebex", j2534.Vendor);
            Assert.False(j2534.RequiresOutOfProcessCom);

            var elm = vcis.OfType<ElmVehicleCommunicationInterface>().Single(v => v.SerialPortName == SimulatedVehicle.ElmPort);
            Assert.Equal("ELM (" + SimulatedVehicle.ElmPort + ")", elm.DisplayName);
        }
    }
}
