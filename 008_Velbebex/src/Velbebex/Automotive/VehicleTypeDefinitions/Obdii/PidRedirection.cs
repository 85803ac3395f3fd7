/*
 * Pairs a standard PID request with the PID request actually transmitted in its place, both read
 * from a PidRedirection node, and converts the pair into the ISO 15765 advanced-configuration
 * redirection. The transmitted request may carry its own functional address. Otherwise conversion
 * uses the owning PassThruConnection's address, and it yields null when neither exists.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii
{
    public class PidRedirection
    {
        private readonly PidRequestWithOptionalBroadcastAddress actualTransmittedPidRequest;

        private readonly Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequest standardPidRequest;

        public PidRedirection(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode parentNode)
        {
            // Both child nodes are looked up by path; when a lookup returns null, the matching
            // field stays null.
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode standardNode = parentNode.GetNodeAtPath("PidRedirection\\StandardPidRequest", true);
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode actualNode = parentNode.GetNodeAtPath("PidRedirection\\ActualTransmittedPidRequest", true);
            if (standardNode != null)
            {
                // PidRequest parsing throws VehicleTypeDefinitionInvalidException on a missing or
                // unreadable PID, and defaults the service number to 1.
                this.standardPidRequest = new Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequest(standardNode);
            }

            if (actualNode != null)
            {
                this.actualTransmittedPidRequest = new Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequestWithOptionalBroadcastAddress(actualNode);
            }
        }

        public Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequestWithOptionalBroadcastAddress ActualTransmittedPidRequest => this.actualTransmittedPidRequest;

        public Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequest StandardPidRequest => this.standardPidRequest;

        public Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequestRedirection ToAdvancedConfigurationEquivalent(Velbebex.Automotive.VehicleTypeDefinitions.PassThru.PassThruConnection connection)
        {
            Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequestRedirection result = null;
            // Precedence: the transmitted request's FunctionalRequestAddress first, then the
            // connection's.
            Velbebex.Automotive.VehicleTypeDefinitions.PassThru.FunctionalRequestAddress address = this.ActualTransmittedPidRequest.FunctionalRequestAddress ?? connection.FunctionalRequestAddress;
            if (address != null)
            {
                // Only the transmitted request gets a broadcast address; the standard request is
                // copied as service number and PID alone. For example, standard service 1, PID 5
                // with transmitted service 1, PID 7 become two requests, and only the second is
                // addressed.
                result = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequestRedirection(){ActualTransmittedPidRequest = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequestWithBroadcastAddress(){ServiceNumber = this.ActualTransmittedPidRequest.ServiceNumber, Pid = this.ActualTransmittedPidRequest.Pid, BroadcastAddress = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanAddress(address)}, StandardPidRequest = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.PidRequest(){ServiceNumber = this.StandardPidRequest.ServiceNumber, Pid = this.StandardPidRequest.Pid}};
            }

            return result;
        }
    }
}
