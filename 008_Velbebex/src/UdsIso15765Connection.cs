/*
 * Wraps an ISO 15765 protocol connection so callers get the UDS protocol object and the UDS
 * configuration used to open it as their UDS types; both getters cast the base properties, so the
 * constructor must be given these types.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

internal class UdsIso15765Connection : Iso15765ProtocolConnectionWithAssociatedConfiguration {
	public UdsIso15765Connection(UdsIso15765 protocol, PassThruError status, UdsIso15765AdvancedConfiguration config) : base(protocol, status, config) {
	}

	public UdsIso15765AdvancedConfiguration UdsConfiguration {
		get {
			return (UdsIso15765AdvancedConfiguration)ConfigurationUsedToEstablishConnection;
		}
	}

	public UdsIso15765 UdsProtocol {
		get {
			return (UdsIso15765)Protocol;
		}
	}
}
