/*
 * Parses the OBD-II protocol block of a vehicle type definition into three read-only settings:
 * whether to confirm a vehicle connection by checking service 01 PID support, a list of custom
 * confirmation PID requests, and a list of PID redirections. Everything is read once in the
 * constructor from the protocol node's children. Each list element is built by handing its node to
 * that element's own constructor, so malformed PID values surface as
 * VehicleTypeDefinitionInvalidException from those constructors. PassThruConnection later reads
 * these properties when it builds the ISO 15765 advanced configuration.
 */
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii
{
    public class ObdiiProtocol : Velbebex.Automotive.VehicleTypeDefinitions.General.Protocol
    {
        private readonly bool confirmByCheckingService01PidSupport;

        /// <summary>
        /// Read-only wrappers keep callers from changing the parsed lists after construction.
        /// </summary>
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest> otherRequests;

        private readonly System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRedirection> pidRedirections;

        public ObdiiProtocol(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode protocolNode) : base(protocolNode)
        {
            Velbebex.Automotive.VehicleTypeDefinitionHandling.ChildNodes nodes = protocolNode.ChildNodes;
            string confirmText = nodes.GetNodeValue("ConfirmVehicleConnectionByCheckingService01PidSupport");
            // True is passed as the default value for this setting.
            this.confirmByCheckingService01PidSupport = QuavoRix.ParsingWithDefaultValue.ToBooleanOrDefault(confirmText, true);
            // Collects every CustomConnectionConfirmationPidRequest node under
            // OtherRequestsToConfirmVehicleConnection, discarding NodeWithValue matches so only
            // the remaining node kinds are parsed as requests.
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode[] requestNodes = System.Linq.Enumerable.ToArray<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(System.Linq.Enumerable.Where<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(protocolNode.GetNodesWithPath("Protocol\\OtherRequestsToConfirmVehicleConnection\\CustomConnectionConfirmationPidRequest", true)
                , n => !(n is Velbebex.Automotive.VehicleTypeDefinitionHandling.NodeWithValue)));
            System.Collections.Generic.List<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest> requests = new System.Collections.Generic.List<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest>();
            System.Collections.Generic.List<PidRedirection> redirections;
            // Requests keep the order the nodes were returned in; with no matching nodes the
            // collection is empty rather than null.
            foreach (Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode requestNode in requestNodes)
            {
                requests.Add(new Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest(requestNode));
            }

            otherRequests = requests.AsReadOnly();
            // Same filtering for PidRedirection nodes under PidRedirections; each one becomes a
            // PidRedirection in the same order.
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode[] redirectionNodes = System.Linq.Enumerable.ToArray<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(System.Linq.Enumerable.Where<Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode>(protocolNode.GetNodesWithPath("Protocol\\PidRedirections\\PidRedirection", true)
                , n => !(n is Velbebex.Automotive.VehicleTypeDefinitionHandling.NodeWithValue)));
            redirections = new System.Collections.Generic.List<PidRedirection>();
            foreach (Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode redirectionNode in redirectionNodes)
            {
                redirections.Add(new PidRedirection(redirectionNode));
            }
            this.pidRedirections = redirections.AsReadOnly();
        }

        public bool ConfirmVehicleConnectionByCheckingService01PidSupport => this.confirmByCheckingService01PidSupport;

        public System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.CustomConnectionConfirmationPidRequest> OtherRequestsToConfirmVehicleConnection => otherRequests;

        public System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRedirection> PidRedirections => this.pidRedirections;
    }
}
