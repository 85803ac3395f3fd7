/*
 * Base for protocol entries in a vehicle type definition; it only keeps the definition-tree node
 * it was read from, which subclasses parse in their own constructors.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General
{
    public abstract class Protocol
    {
        private readonly Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode associatedNode;

        protected Protocol(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode protocolNode)
        {
            this.associatedNode = protocolNode;
        }

        public Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode AssociatedNode => associatedNode;
    }
}
