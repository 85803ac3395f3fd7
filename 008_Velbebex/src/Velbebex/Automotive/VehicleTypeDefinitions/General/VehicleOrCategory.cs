/*
 * Common base for vehicle types and categories, holding the name and the definition tree node they
 * were built from; ToString returns the name.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General
{
	public abstract class VehicleOrCategory
	{
		private readonly string name;

		private readonly NamedNode node;

		internal VehicleOrCategory(NamedNode node, string name)
		{
			this.name = name;
			this.node = node;
		}

		public string Name
		{
			get { return name; }
		}

		internal NamedNode Node
		{
			get { return node; }
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
