/*
 * Connection result for the general ISO 15765 protocol. Its constructor accepts only a
 * GeneralIso15765 and an Iso15765AdvancedConfiguration, and it exposes both again through typed
 * properties.
 */
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

namespace Velbebex.Automotive.OBD.J2534.Protocols;

public class Iso15765ProtocolConnection : Iso15765ProtocolConnectionWithAssociatedConfiguration
{
    public Iso15765ProtocolConnection(GeneralIso15765 protocol, PassThruError error, Iso15765AdvancedConfiguration configurationUsedToEstablishConnection) : base(protocol: protocol, error: error, configurationUsedToEstablishConnection: configurationUsedToEstablishConnection)
    {
    }

    /// <summary>
    /// This cast holds because the constructor accepts only an Iso15765AdvancedConfiguration for
    /// the get-only base property.
    /// </summary>
    public Iso15765AdvancedConfiguration Iso15765AdvancedConfigurationUsedToEstablishConnection => (Iso15765AdvancedConfiguration)ConfigurationUsedToEstablishConnection;

    public GeneralIso15765 GeneralIso15765Protocol => (GeneralIso15765)Protocol;
}
