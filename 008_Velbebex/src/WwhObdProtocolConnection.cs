/*
 * Holds a WwhObdProtocol together with the connection error and the configuration used to
 * establish it. It re-exposes the base's stored protocol and configuration through casts to the
 * WWH-OBD types, and each cast throws InvalidCastException if the stored object is of another
 * type.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.WwhObd;

internal class WwhObdProtocolConnection : Iso15765ProtocolConnectionWithAssociatedConfiguration
{
    public WwhObdProtocolConnection(WwhObdProtocol wwhObdProtocol, PassThruError error, WwhObdIso15765AdvancedConfiguration configurationUsedToEstablishConnection) : base(wwhObdProtocol, error, configurationUsedToEstablishConnection)
    {
    }

    public WwhObdIso15765AdvancedConfiguration EstablishedConfiguration => (WwhObdIso15765AdvancedConfiguration)ConfigurationUsedToEstablishConnection;
    public WwhObdProtocol WwhObdProtocol => (WwhObdProtocol)Protocol;
}
