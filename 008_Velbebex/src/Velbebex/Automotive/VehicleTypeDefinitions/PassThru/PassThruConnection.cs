/*
 * Builds a PassThru connection from its definition-tree node, parsing the CAN ID size, J2534
 * protocol ID, baud rate, message filters, an optional functional request address and its protocol
 * entries. All of these are read in the constructor and exposed read-only.
 * ConvertToAdvancedConfiguration then turns a connection holding exactly one OBD-II or UDS
 * protocol into an AdvancedConfiguration, choosing the ISO 15765 or UDS variant by the protocol's
 * runtime type. The OBD-II path converts each confirmation request and PID redirection through
 * their own ToAdvancedConfigurationEquivalent methods, passing this connection so they can fall
 * back on its functional address. Invalid definitions throw VehicleTypeDefinitionInvalidException
 * during construction, while unsupported protocol combinations are traced and yield null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;

namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru
{
    public class PassThruConnection : Velbebex.Automotive.VehicleTypeDefinitions.General.Connection
    {
        private readonly Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanIdSize canIdSize;

        private readonly Velbebex.Automotive.OBD.J2534.J2534ProtocolId connectionProtocol;

        /// <summary>
        /// Filters are expanded from ranges in ReadMessageFilters, so the count can exceed the
        /// number of MessageFilter nodes.
        /// </summary>
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<AcceptedMessagesFilter> messageFilters;

        private readonly System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol> protocols;

        private readonly FunctionalRequestAddress functionalRequestAddress;

        private readonly uint baudRate;

        /// <summary>
        /// Throws VehicleTypeDefinitionInvalidException at the first required value that is missing
        /// or fails to parse, so a half-built connection is never returned.
        /// </summary>
        public PassThruConnection(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode connectionNode, string connectionName) : base(connectionNode, connectionName)
        {
            Velbebex.Automotive.VehicleTypeDefinitionHandling.ChildNodes nodes = connectionNode.ChildNodes;
            string canIdSizeText = nodes.GetNodeValue("CanIdSize");
            Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanIdSize parsedCanIdSize;
            // A false result from TryParseCanIdSize aborts construction, quoting the raw text.
            if (!ConfigurationValueConversion.TryParseCanIdSize(canIdSizeText, out parsedCanIdSize))
            {
                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("CAN ID size invalid: " + canIdSizeText);
            }

            canIdSize = parsedCanIdSize;
            Velbebex.Automotive.OBD.J2534.J2534ProtocolId parsedProtocol;
            string protocolText = nodes.GetNodeValue("ConnectionProtocol");
            // ConnectionProtocol follows the same rule, parsed to a J2534 protocol ID.
            if (!ConfigurationValueConversion.TryParseProtocolId(protocolText, out parsedProtocol))
            {
                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Connection protocol not understood: " + protocolText);
            }

            connectionProtocol = parsedProtocol;
            // BaudRate has no fallback: because the default passed is null, any value that does
            // not parse leaves parsedBaudRate without a value, which throws.
            System.Nullable<uint> parsedBaudRate = QuavoRix.ParsingWithDefaultValue.ToNullableUInt32OrDefault(nodes.GetNodeValue("BaudRate"), default(System.Nullable<uint>));
            if (!parsedBaudRate.HasValue)
            {
                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("PassThru connection definition must specify a BaudRate value.");
            }

            baudRate = parsedBaudRate.Value;
            // ReadMessageFilters reads this.AssociatedNode, which the base constructor has already
            // set, so calling it here works.
            messageFilters = this.ReadMessageFilters().AsReadOnly();
            // FunctionalRequestAddress nodes, minus NodeWithValue matches, are counted: more than
            // one throws, none leaves the field null, and exactly one is parsed.
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode[] functionalAddressNodes = System.Linq.Enumerable.ToArray<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(System.Linq.Enumerable.Where<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(connectionNode.GetNodesWithPath("Connection\\FunctionalRequestAddress", true)
                , n => !(n is Velbebex.Automotive.VehicleTypeDefinitionHandling.NodeWithValue)));
            if (functionalAddressNodes.Length > 1)
            {
                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Only one function address supported per PassThru connection.");
            }

            if (functionalAddressNodes.Length != 0)
            {
                // A null functionalRequestAddress is valid. DefaultBroadcastAddress is then left
                // null, and each OBD-II PID request must bring its own address or it is dropped
                // from the OBD-II configuration.
                functionalRequestAddress = new Velbebex.Automotive.VehicleTypeDefinitions.PassThru.FunctionalRequestAddress(functionalAddressNodes[0]);
            }

            // Protocols are read last, so any failure in the earlier settings is reported before
            // protocol parsing runs.
            protocols = this.ReadProtocols().AsReadOnly();
        }

        public Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanIdSize CanIdSize => canIdSize;

        public Velbebex.Automotive.OBD.J2534.J2534ProtocolId ConnectionProtocol => connectionProtocol;

        public System.Collections.ObjectModel.ReadOnlyCollection<AcceptedMessagesFilter> MessageFilters => messageFilters;

        public System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol> Protocols => protocols;

        /// <summary>
        /// May be null; the OBD-II conversion classes read it as the fallback broadcast address.
        /// </summary>
        public FunctionalRequestAddress FunctionalRequestAddress => functionalRequestAddress;

        public uint BaudRate => baudRate;

        /// <summary>
        /// True only for exactly one protocol; zero and more than one both give false, and the
        /// SingleObdii and SingleUds checks below build on it.
        /// </summary>
        public bool SingleProtocolItemPresent => this.Protocols.Count == 1;

        public bool MultipleProtocolItemsPresent => this.Protocols.Count > 1;

        public bool SingleObdiiProtocolItemPresent
        {
            get
            {
                // Protocols[0] is only reached after the count check, so an empty list never
                // throws here.
                return this.SingleProtocolItemPresent && this.Protocols[0] is Velbebex.Automotive.VehicleTypeDefinitions.Obdii.ObdiiProtocol;
            }
        }

        public bool SingleUdsProtocolItemPresent
        {
            get
            {
                return this.SingleProtocolItemPresent && this.Protocols[0] is Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices.UdsProtocol;
            }
        }

        /// <summary>
        /// True when the single protocol is either kind that ConvertToAdvancedConfiguration can
        /// convert.
        /// </summary>
        public bool SingleObdiiOrUdsProtocolItemPresent => SingleObdiiProtocolItemPresent || SingleUdsProtocolItemPresent;

        /// <summary>
        /// Returns null in three cases: no protocols (silently), several protocols (traced at
        /// Info), or one protocol that yields no configuration (traced). Otherwise the single
        /// protocol's runtime type chooses CreateObdiiConfiguration or CreateUdsConfiguration.
        /// </summary>
        public Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration ConvertToAdvancedConfiguration()
        {
            Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration configuration = null;
            if (this.MultipleProtocolItemsPresent)
            {
                // This case is only traced; the SingleProtocolItemPresent check below is false for
                // it, so the method falls through and returns null.
                Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Multiple simultaneous protocols in vehicle type definition, on a single PassThruConnection not currently supported.  Connection skipped.", true);
            }

            if (this.SingleProtocolItemPresent)
            {
                Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol protocol = this.Protocols[0];
                // The protocol is tested against both types with as-casts; a null cast skips that
                // branch.
                Velbebex.Automotive.VehicleTypeDefinitions.Obdii.ObdiiProtocol obdiiProtocol = protocol as Velbebex.Automotive.VehicleTypeDefinitions.Obdii.ObdiiProtocol;
                if (obdiiProtocol != null)
                {
                    configuration = this.CreateObdiiConfiguration(obdiiProtocol);
                }

                Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices.UdsProtocol udsProtocol = protocol as Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices.UdsProtocol;
                if (udsProtocol != null)
                {
                    configuration = CreateUdsConfiguration(udsProtocol);
                }

                // Reached when neither cast matched, so configuration stays null and is returned
                // after the trace.
                if (configuration == null)
                {
                    Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Specified protocol in vehicle type definition, on PassThruConnection not currently supported.  Connection skipped.", true);
                }
            }

            return configuration;
        }

        /// <summary>
        /// Builds one Protocol per Connection\Protocol node, dispatching on the node's Type value;
        /// a missing or unknown Type throws VehicleTypeDefinitionInvalidException and stops the
        /// whole read.
        /// </summary>
        private System.Collections.Generic.List<Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol> ReadProtocols()
        {
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode[] protocolNodes = System.Linq.Enumerable.ToArray<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(System.Linq.Enumerable.Where<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(this.AssociatedNode.GetNodesWithPath("Connection\\Protocol", true)
                , n => !(n is Velbebex.Automotive.VehicleTypeDefinitionHandling.NodeWithValue)));
            System.Collections.Generic.List<Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol> result = new System.Collections.Generic.List<Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol>(protocolNodes.Length);
            foreach (Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode protocolNode in protocolNodes)
            {
                string typeText = protocolNode.ChildNodes.GetNodeValue("Type");
                if (typeText != null)
                {
                    // Whitespace is removed and the text is upper-cased before matching, so for
                    // example "obd ii" and "Uds" select OBDII and UDS.
                    string normalizedType = QuavoRix.StringTools.RemoveWhitespace(typeText).ToUpper();
                    Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol protocol;
                    switch (normalizedType)
                    {
                        case "UDS":
                            {
                                protocol = new Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices.UdsProtocol(protocolNode);
                                break;
                            }

                        case "OBDII":
                            {
                                protocol = new Velbebex.Automotive.VehicleTypeDefinitions.Obdii.ObdiiProtocol(protocolNode);
                                break;
                            }

                        default:
                            {
                                // Any other type text fails the whole connection rather than being
                                // skipped, and the message carries the original, un-normalized
                                // text.
                                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Protocol type unsupported: " + typeText + ".");
                            }
                    }

                    result.Add(protocol);
                    // continue skips the throw below, which is reached only when Type is null.
                    continue;
                }

                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Protocol must specify a type.");
            }
            return result;
        }

        /// <summary>
        /// Builds the accepted-message filters from every Connection\MessageFilter node; one node
        /// can yield several filters because each node is expanded through a
        /// FlowControlFilterRange.
        /// </summary>
        private System.Collections.Generic.List<AcceptedMessagesFilter> ReadMessageFilters()
        {
            System.Collections.Generic.List<AcceptedMessagesFilter> filters = new System.Collections.Generic.List<AcceptedMessagesFilter>();
            foreach (Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode filterNode in System.Linq.Enumerable.ToArray<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(System.Linq.Enumerable.Where<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(this.AssociatedNode.GetNodesWithPath("Connection\\MessageFilter", true)
                , n => !(n is Velbebex.Automotive.VehicleTypeDefinitionHandling.NodeWithValue))))
            {
                string acceptedAddress = filterNode.ChildNodes.GetNodeValue("AcceptedMessagesAddress");
                string flowControlAddress = filterNode.ChildNodes.GetNodeValue("FlowControlAddress");
                // Each filter node carries its own CanIdSize, independent of the connection's, and
                // an unparseable one throws.
                string canIdSizeText = filterNode.ChildNodes.GetNodeValue("CanIdSize");
                Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanIdSize filterCanIdSize;
                if (!ConfigurationValueConversion.TryParseCanIdSize(canIdSizeText, out filterCanIdSize))
                {
                    throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Message filter CAN ID size invalid: " + canIdSizeText);
                }

                // Only nodes for which Global.Assigned accepts both address strings produce
                // filters; others are skipped without error.
                if (QuavoRix.Global.Assigned<string, string>(acceptedAddress, flowControlAddress))
                {
                    foreach (Velbebex.Automotive.AdvancedConfiguration.Iso15765.AcceptedMessagesFilter filter in new Velbebex.Automotive.AdvancedConfiguration.Iso15765.FlowControlFilterRange(acceptedAddress, flowControlAddress, filterCanIdSize))
                    {
                        // Each ISO 15765 filter from the range is wrapped in the PassThru
                        // AcceptedMessagesFilter type that MessageFilters exposes.
                        filters.Add(new Velbebex.Automotive.VehicleTypeDefinitions.PassThru.AcceptedMessagesFilter(filter));
                    }
                }
            }
            return filters;
        }

        /// <summary>
        /// A connection without a FunctionalRequestAddress leaves the default broadcast address
        /// unset, so the configuration reads back the standard one for its CAN ID size.
        /// </summary>
        private Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration CreateUdsConfiguration(Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices.UdsProtocol protocol)
        {
            // BaudRates holds only this connection's baud rate, both vehicle kinds are enabled,
            // and DefaultBroadcastAddress copies the CAN ID size and address of the functional
            // request address when there is one.
            Velbebex.Automotive.AdvancedConfiguration.Iso15765.UdsIso15765AdvancedConfiguration configuration = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.UdsIso15765AdvancedConfiguration(this, protocol){Enabled = true, Name = "Internal conversion", BaudRates = new System.Collections.Generic.List<uint>(){this.BaudRate}, CanIdSizeForConnection = this.CanIdSize, UseForInternalCombustionEngines = true, UseForElectricVehicles = true, DefaultBroadcastAddress = this.FunctionalRequestAddress == null ? null : new Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanAddress(this.FunctionalRequestAddress.CanIdSize, this.FunctionalRequestAddress.Address), Comments = "This is an internal conversion from vehicle type definition"};
            // The new AdvancedConfiguration receives this one entry in
            // UdsIso15765AdvancedConfigurations.
            return new Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration(){UdsIso15765AdvancedConfigurations = { configuration }};
        }

        /// <summary>
        /// The OBD-II mapping treats a missing FunctionalRequestAddress the same way. The NotNull
        /// calls drop confirmation requests and redirections whose conversion returned null because
        /// neither they nor the connection supplied an address.
        /// </summary>
        private Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration CreateObdiiConfiguration(Velbebex.Automotive.VehicleTypeDefinitions.Obdii.ObdiiProtocol protocol)
        {
            // AcceptedMessages converts every message filter with no null filtering, while the two
            // request lists keep only entries whose conversion succeeded. For example, with no
            // connection address, three confirmation requests of which one has its own address
            // leave one entry.
            Velbebex.Automotive.AdvancedConfiguration.Iso15765.Iso15765AdvancedConfiguration configuration = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.Iso15765AdvancedConfiguration(){ConfirmVehicleConnectionByCheckingService01PidSupport = protocol.ConfirmVehicleConnectionByCheckingService01PidSupport, OtherRequestsToConfirmVehicleConnection = QuavoRix.IEnumerableTools.NotNull(System.Linq.Enumerable.Select<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest, Velbebex.Automotive.AdvancedConfiguration.Iso15765.CustomConnectionConfirmationPidRequest>(protocol.OtherRequestsToConfirmVehicleConnection, this.ConvertConfirmationRequest)).ToList(), PidRedirections = QuavoRix.IEnumerableTools.NotNull(System.Linq.Enumerable.Select<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRedirection, Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequestRedirection>(protocol.PidRedirections, this.ConvertPidRedirection)).ToList(), AcceptedMessages = System.Linq.Enumerable.Select<Velbebex.Automotive.VehicleTypeDefinitions.PassThru.AcceptedMessagesFilter, Velbebex.Automotive.AdvancedConfiguration.Iso15765.AcceptedMessagesFilter>(this.MessageFilters, m => m.ToAdvancedConfigurationEquivalent()).ToList(), Enabled = true, Name = "Internal conversion", BaudRates = new System.Collections.Generic.List<uint>(){this.BaudRate}, CanIdSizeForConnection = this.CanIdSize, UseForInternalCombustionEngines = true, UseForElectricVehicles = true, DefaultBroadcastAddress = this.FunctionalRequestAddress == null ? null : new Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanAddress(this.FunctionalRequestAddress.CanIdSize, this.FunctionalRequestAddress.Address), Comments = "This is an internal conversion from vehicle type definition"};
            // Here the single entry goes into Iso15765Configurations instead.
            return new Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration(){Iso15765Configurations = { configuration }};
        }

        /// <summary>
        /// Adapter for Select: passes this connection to the request so it can fall back to this
        /// connection's FunctionalRequestAddress.
        /// </summary>
        private Velbebex.Automotive.AdvancedConfiguration.Iso15765.CustomConnectionConfirmationPidRequest ConvertConfirmationRequest(Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest request)
        {
            return request.ToAdvancedConfigurationEquivalent(this);
        }

        /// <summary>
        /// Same adapter for redirections; a null return marks a redirection with no address from
        /// either side.
        /// </summary>
        private Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequestRedirection ConvertPidRedirection(Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRedirection redirection)
        {
            return redirection.ToAdvancedConfigurationEquivalent(this);
        }
    }
}
