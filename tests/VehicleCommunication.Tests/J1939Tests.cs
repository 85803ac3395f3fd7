using System.Linq;
using RP1210.J1939Messages.Received;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Xunit;

namespace VehicleCommunication.Tests
{
    /// <summary>
    /// J1939 through RP1210 (023) behind the VCI communication handler, as 016's TachController runs it.
    /// </summary>
    [Collection("Vehicle")]
    public class J1939Tests
    {
        [Fact]
        public void Rp1210_ReadsEngineSpeedWheelSpeedAndVinOnRequest()
        {
            var vci = VciDetector.DetectVehicleCommunicationInterfaces().OfType<Rp1210VehicleCommunicationInterface>().Single();
            var listener = new HandlerListener();
            using (ObdTests.StartHandler(vci, "J1939", listener))
            {
                Assert.True(listener.WaitFor(l => l.Vin != string.Empty
                    && l.J1939Messages.OfType<ElectronicEngineController1Message>().Any()
                    && l.J1939Messages.OfType<CruiseControlAndVehicleSpeed>().Any()), "states: " + string.Join(", ", listener.States));
                Assert.Equal(SimulatedVehicle.Vin, listener.Vin);
                Assert.Equal(SimulatedVehicle.Rpm, listener.J1939Messages.OfType<ElectronicEngineController1Message>().First().Rpm);
                Assert.Equal(SimulatedVehicle.SpeedKph, listener.J1939Messages.OfType<CruiseControlAndVehicleSpeed>().First().WheelBasedVehicleSpeedInKph);
                Assert.Equal("Simulated J1939 Link", listener.DeviceName);
            }
        }
    }
}
