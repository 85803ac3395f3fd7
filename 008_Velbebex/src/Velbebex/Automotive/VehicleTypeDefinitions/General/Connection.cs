/*
 * Base for named connections in a vehicle type definition: it keeps the definition-tree node it
 * was built from and a name, both fixed at construction and exposed read-only.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General
{
    public abstract class Connection
    {
        private readonly string name;

        private readonly Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode associatedNode;

        protected Connection(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode node, string name)
        {
            this.associatedNode = node;
            this.name = name;
        }

        public string Name => name;

        public Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode AssociatedNode => associatedNode;
    }
}
