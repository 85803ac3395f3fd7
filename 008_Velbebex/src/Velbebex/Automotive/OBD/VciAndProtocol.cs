/*
 * Pairs a vehicle communication interface with a protocol name and turns that pair into a live
 * device connection. ConnectToVehicleCommunicationInterface picks the RP1210, J2534 or ELM opener
 * by the interface's type and passes itself along with the logging callback. Compare treats two
 * nulls as equal and otherwise matches both the interface and the protocol string.
 */
using System;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.OBD.ELM327;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.RP1210;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

namespace Velbebex.Automotive.OBD
{
    public class VciAndProtocol
    {
        private VehicleCommunicationInterface vehicleCommunicationInterface;
        private string protocol;

        public VciAndProtocol(VehicleCommunicationInterface vehicleCommunicationInterface, string protocol)
        {
            Protocol = protocol;
            VehicleCommunicationInterface = vehicleCommunicationInterface;
        }

        public VehicleCommunicationInterface VehicleCommunicationInterface
        {
            get => vehicleCommunicationInterface;
            set => vehicleCommunicationInterface = value;
        }

        public string Protocol
        {
            get => protocol;
            set => protocol = value;
        }

        /// <summary>
        /// False when no interface is set, so SelectableProtocols is never read on a null
        /// interface.
        /// </summary>
        public bool VciListsProtocolAsSelectable => VehicleCommunicationInterface != null &&
                                                    VehicleCommunicationInterface.SelectableProtocols.Contains(Protocol);

        public static bool Compare(VciAndProtocol a, VciAndProtocol b)
        {
            // Interfaces are compared with ==, which is reference equality unless that type
            // overloads the operator.
            return (a == null && b == null) ||
                   (a != null && b != null && a.VehicleCommunicationInterface == b.VehicleCommunicationInterface &&
                    a.Protocol == b.Protocol);
        }

        public ConnectedVciDevice ConnectToVehicleCommunicationInterface(Func<bool> getObdLoggingEnabledFunction,
            AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
            J2534MessageSendingThrottle messageSendingThrottle,
            Connection vehicleTypeConnection)
        {
            if (VehicleCommunicationInterface is Rp1210VehicleCommunicationInterface)
            {
                return RP1210Tools.ConnectToVehicleCommunicationInterface(this,
                    getObdLoggingEnabledFunction);
            }

            if (VehicleCommunicationInterface is J2534VehicleCommunicationInterface)
            {
                // Only this path receives the advanced configuration, throttle and connection,
                // plus a flag that is true only when the protocol string is exactly "EV".
                return J2534ObdiiDevice.Open(this,
                    getObdLoggingEnabledFunction,
                    Protocol == "EV",
                    advancedConfiguration,
                    messageSendingThrottle,
                    vehicleTypeConnection);
            }

            if (VehicleCommunicationInterface is ElmVehicleCommunicationInterface)
            {
                return ElmDevice.ConnectToVehicleCommunicationInterface(this, getObdLoggingEnabledFunction);
            }

            // Null means no opener matched, which also covers a null interface.
            return null;
        }
    }
}
