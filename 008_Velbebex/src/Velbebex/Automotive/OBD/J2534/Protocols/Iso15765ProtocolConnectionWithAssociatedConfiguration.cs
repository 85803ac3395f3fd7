/*
 * Extends a J2534 protocol connection with the ISO 15765 configuration that was used to open it,
 * so callers can tell which configuration succeeded or failed.
 */
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

namespace Velbebex.Automotive.OBD.J2534.Protocols;

public class Iso15765ProtocolConnectionWithAssociatedConfiguration : J2534VciProtocolConnection
{
    public Iso15765ProtocolConnectionWithAssociatedConfiguration(J2534Protocol protocol, PassThruError error, Iso15765ConfigurationBase configurationUsedToEstablishConnection) : base(protocol: protocol, error: error)
    {
        ConfigurationUsedToEstablishConnection = configurationUsedToEstablishConnection;
    }

    /// <summary>
    /// Set only in the constructor. It can be non-null even when the protocol is null, as on a
    /// failed PassThruConnect.
    /// </summary>
    public Iso15765ConfigurationBase ConfigurationUsedToEstablishConnection { get; }
}
