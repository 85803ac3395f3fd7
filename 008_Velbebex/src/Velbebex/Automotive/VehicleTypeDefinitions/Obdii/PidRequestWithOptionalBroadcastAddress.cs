/*
 * Extends PidRequest with an optional FunctionalRequestAddress read from a child node; when
 * present, it overrides the connection-wide address during conversion to advanced configuration.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii
{
    public class PidRequestWithOptionalBroadcastAddress : Velbebex.Automotive.VehicleTypeDefinitions.Obdii.PidRequest
    {
        private readonly Velbebex.Automotive.VehicleTypeDefinitions.PassThru.FunctionalRequestAddress functionalRequestAddress;

        public PidRequestWithOptionalBroadcastAddress(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode parentNode) : base(parentNode)
        {
            // When the lookup returns null the field stays null, and the conversion methods fall
            // back to the PassThruConnection's address.
            Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode addressNode = parentNode.GetNodeAtPath("FunctionalRequestAddress", false);
            if (addressNode != null)
            {
                this.functionalRequestAddress = new Velbebex.Automotive.VehicleTypeDefinitions.PassThru.FunctionalRequestAddress(addressNode);
            }
        }

        public Velbebex.Automotive.VehicleTypeDefinitions.PassThru.FunctionalRequestAddress FunctionalRequestAddress => this.functionalRequestAddress;
    }
}
