/*
 * Reads one custom connection-confirmation PID request from a definition-tree node, adding an
 * Enabled flag to the inherited service number, PID and optional functional address. It then
 * converts the request into the ISO 15765 advanced-configuration form, borrowing the owning
 * connection's address when the request has none of its own.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii
{
    public class CustomConnectionConfirmationPidRequest : Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequestWithOptionalBroadcastAddress
    {
        private readonly bool enabled;

        public CustomConnectionConfirmationPidRequest(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode parentNode) : base(parentNode)
        {
            // Enabled comes from the Enabled child value, with true passed as the default.
            this.enabled = QuavoRix.ParsingWithDefaultValue.ToBooleanOrDefault(parentNode.ChildNodes.GetNodeValue("Enabled"), true);
        }

        public bool Enabled => this.enabled;

        public Velbebex.Automotive.AdvancedConfiguration.Iso15765.CustomConnectionConfirmationPidRequest ToAdvancedConfigurationEquivalent(Velbebex.Automotive.VehicleTypeDefinitions.PassThru.PassThruConnection connection)
        {
            Velbebex.Automotive.AdvancedConfiguration.Iso15765.CustomConnectionConfirmationPidRequest result = null;
            // The request's own address takes precedence over the connection's; with neither set,
            // null is returned, which CreateObdiiConfiguration filters out.
            Velbebex.Automotive.VehicleTypeDefinitions.PassThru.FunctionalRequestAddress address = base.FunctionalRequestAddress ?? connection.FunctionalRequestAddress;
            if (address != null)
            {
                result = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.CustomConnectionConfirmationPidRequest(){Enabled = Enabled, BroadcastAddress = new Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanAddress(address), ServiceNumber = ServiceNumber, Pid = Pid};
            }

            return result;
        }
    }
}
