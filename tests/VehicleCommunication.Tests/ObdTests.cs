using System;
using System.Linq;
using TorleLia.BrivaVik.Core.Units;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.ELM327;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Xunit;
using AdvancedConfiguration = Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration;

namespace VehicleCommunication.Tests
{
    /// <summary>
    /// OBD through the VCI communication handler, set up and listened to as 016's TachController
    /// does, with a supported custom PID (speed, 0D) and an unsupported one (coolant, 05) added to
    /// the capture list.
    /// </summary>
    [Collection("Vehicle")]
    public class ObdTests
    {
        internal static VciCommunicationHandler StartHandler(VehicleCommunicationInterface vci, string protocol, HandlerListener listener,
            bool obdiiVinCaptureEnabled = true)
        {
            var storing = new CustomObdiiStoringClass();
            var captureList = storing.GetActiveCommandList();
            captureList.Add(new ObdiiCustom(0x0D, "A", "Speed (custom)", "km/h"));
            captureList.Add(new ObdiiCustom(0x05, "A-40", "Coolant (custom)", "°C"));
            storing.SetActiveCommandList(captureList);

            var handler = new VciCommunicationHandler(new VciCommunicationHandlerConstructorArguments
            {
                GetObdLoggingEnabledFunction = () => false,
                CustomObdiiStoringClass = storing,
                AdvancedConfiguration = AdvancedConfiguration.GetDefaultNvhPlugInConfiguration(),
                ObdiiVinCaptureEnabled = obdiiVinCaptureEnabled,
                UserSelectedVciAndProtocol = new VciAndProtocol(vci, protocol)
            });
            handler.SetRoadSpeedUnits(RoadSpeedUnits.Kph);
            handler.AddObdiiListener(listener);
            handler.AddVciStatusListener(listener);
            handler.AddJ1939Listener(listener);
            handler.UpdateGarraRioOpen(true);
            handler.SetWizardComplete(true);
            handler.Enabled = true;
            return handler;
        }

        internal static void AssertObdValues(HandlerListener listener)
        {
            Assert.True(listener.WaitFor(l => l.Vin != string.Empty && new[] { "RPM", "Vehicle speed", "Speed (custom)", "Coolant (custom)" }.All(l.Values.ContainsKey)),
                "states: " + string.Join(", ", listener.States));
            Assert.Equal(SimulatedVehicle.Vin, listener.Vin);
            Assert.Equal(SimulatedVehicle.Rpm, ((ObdiiRpm)listener.Values["RPM"]).Result);
            Assert.Equal(SimulatedVehicle.SpeedKph, ((ObdiiVehicleSpeed)listener.Values["Vehicle speed"]).Result);
            // Custom PIDs go out only when the ECU lists them as supported.
            var speed = (ObdiiCustom)listener.Values["Speed (custom)"];
            Assert.Equal(ObdiiCustomResultState.ValueRetrievedSuccessfully, speed.CustomResultState);
            Assert.Equal(SimulatedVehicle.SpeedKph, speed.Result);
            var coolant = (ObdiiCustom)listener.Values["Coolant (custom)"];
            Assert.Equal(ObdiiCustomResultState.PidNotSupportedByDevice, coolant.CustomResultState);
            Assert.Equal("Pid is not supported", VciCommunicationHandler.GetErrorMessageForResultState(coolant.CustomResultState, null));
        }

        private static J2534VehicleCommunicationInterface DetectJ2534() =>
            VciDetector.DetectVehicleCommunicationInterfaces().OfType<J2534VehicleCommunicationInterface>()
                .Single(v => v.Name == SimulatedVehicle.J2534Name);

        private static ElmVehicleCommunicationInterface DetectElm() =>
            VciDetector.DetectVehicleCommunicationInterfaces().OfType<ElmVehicleCommunicationInterface>()
                .Single(v => v.SerialPortName == SimulatedVehicle.ElmPort);

        [Fact]
        public void J2534_ReadsSupportedPidsLiveValuesAndVin()
        {
            var listener = new HandlerListener();
            using (StartHandler(DetectJ2534(), "OBD", listener))
            {
                AssertObdValues(listener);
                Assert.Contains(VciStateMachineState.QuerySupportedPids, listener.States);
            }
        }

        [Fact]
        public void Elm327_ReadsSupportedPidsLiveValuesAndVin()
        {
            var listener = new HandlerListener();
            using (StartHandler(DetectElm(), "Automatically detected", listener))
            {
                AssertObdValues(listener);
                Assert.Equal("ELM327 v1.5", listener.DeviceName);
            }
        }

        [Fact]
        public void Elm327_PidTheEcuDoesNotSupport_NoData()
        {
            using (var device = ElmDevice.ConnectToVehicleCommunicationInterface(new VciAndProtocol(DetectElm(), "Automatically detected"), () => false))
            {
                Assert.Equal(ObdiiProtocol.ISO15765, device.ObdiiProtocol);
                var error = Assert.ThrowsAny<Exception>(() => device.SendPidRequest(new ObdiiCustom(0x05, "A-40", "Coolant (custom)", "°C")));
                Assert.Equal("NoDataException", error.GetType().Name);
            }
        }

        [Fact]
        public void Elm327_ReadsTheBatteryVoltageAndKeepsThePortAfterNoData()
        {
            using (var device = ElmDevice.ConnectToVehicleCommunicationInterface(new VciAndProtocol(DetectElm(), "Automatically detected"), () => false))
            {
                // The adapter answers "12.6V".
                device.CheckVehicleBattery();
                Assert.ThrowsAny<Exception>(() => device.SendPidRequest(new ObdiiCustom(0x05, "A-40", "Coolant (custom)", "°C")));

                var speed = new ObdiiCustom(0x0D, "A", "Speed (custom)", "km/h");
                speed.InterpretRawResponseData(device.SendPidRequest(speed));
                Assert.Equal(SimulatedVehicle.SpeedKph, speed.Result);
            }
        }

        [Fact]
        public void J2534_WithoutObdVinCapture_TakesTheVinFromUdsDidF190()
        {
            var listener = new HandlerListener();
            using (StartHandler(DetectJ2534(), "OBD", listener, obdiiVinCaptureEnabled: false))
            {
                Assert.True(listener.WaitFor(l => l.Vin != string.Empty));
                Assert.Equal(SimulatedVehicle.Vin, listener.Vin);
            }
        }

        [Fact]
        public void J2534_ProtocolTheInterfaceDoesNotSupport_NoVehicleConnection()
        {
            var vciAndProtocol = new VciAndProtocol(DetectJ2534(), "J1850 PWM");
            using (var device = vciAndProtocol.ConnectToVehicleCommunicationInterface(() => false,
                       AdvancedConfiguration.GetDefaultNvhPlugInConfiguration(), null, null))
            {
                var error = Assert.ThrowsAny<System.Exception>(() => device.TestVehicleConnection());
                Assert.Equal("ObdiiDeviceException", error.GetType().Name);
                Assert.Equal("No vehicle connection could be established.", error.Message);
            }
        }
    }
}
