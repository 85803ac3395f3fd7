/*
 * Delegate signature for building a J2534 protocol connection from a pass-thru API handle, device
 * handle, advanced configuration, sending throttle, VCI and protocol pair, and connection type.
 */
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

internal delegate J2534VciProtocolConnection ProtocolConnectionFactory(
   IPassThruApi passThruSynchronisationHandle,
   uint deviceHandle,
   bool isException15765FrameFormatCapable,
   Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
   J2534MessageSendingThrottle sendingThrottle,
   VciAndProtocol vciAndProtocol,
   Velbebex.Automotive.VehicleTypeDefinitions.General.Connection connectionType);
