/*
 * Builds this protocol's DID definitions from the protocol node's DidDefinition children, skipping
 * plain value nodes and keeping their order; the list is fixed after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
	public class UdsProtocol : Protocol
	{
		#region Constructors
		public UdsProtocol(NamedNode protocolNode) :
			base(protocolNode)
		{
			var didDefinitionNodes =
				protocolNode.GetNodesWithPath("Protocol\\DidDefinition", true)
					.Where(node => node is NodeWithValue == false).ToArray();
			var result = new List<DidDefinition>(didDefinitionNodes.Length);

			foreach (var currentDidDefinitionNode in didDefinitionNodes)
			{
				// An invalid definition throws from this constructor, so one faulty DID stops the
				// whole protocol from loading.
				var currentValueDefinition = new DidDefinition(currentDidDefinitionNode);
				result.Add(currentValueDefinition);
			}

			this.DidDefinitions = result.AsReadOnly();
		}
		#endregion


		#region Public properties
		public ReadOnlyCollection<DidDefinition> DidDefinitions { get; }
		#endregion
	}
}
