/*
 * A vehicle type built from its definition node, whose connections are read once in the
 * constructor and exposed read-only. Each VehicleType\Connection node that carries no value must
 * have Type PassThru. Any other or missing type throws VehicleTypeDefinitionInvalidException, and
 * so does a vehicle type with no connections at all.
 */
using QuavoRix;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General
{
    public class VehicleType : VehicleOrCategory
    {
		private readonly ReadOnlyCollection<Connection> connections;

		internal VehicleType(NamedNode node, string name) : base(node, name) {
			var connectionList = new List<Connection>();
			var subnodes = node.GetNodesWithPath("VehicleType\\Connection", true).Where(x => !(x is NodeWithValue)).ToArray();
			foreach (var subnode in subnodes) {
				ChildNodes children = subnode.ChildNodes;
				string type = children.GetNodeValue("Type");
				// A connection without a Name node gets an empty name rather than null.
				string subname = children.GetNodeValue("Name") ?? string.Empty;
				switch (type) {
					case "PassThru": {
						var connection = new PassThruConnection(subnode, subname);
						connectionList.Add(connection);
						break;
					}
					default:
						throw new VehicleTypeDefinitionInvalidException("Connection type \"" + type + "\" defined no connections.");
				}
			}
			// Guarantees that a constructed vehicle type always has at least one connection.
			if (connectionList.Count == 0) {
				throw new VehicleTypeDefinitionInvalidException("Vehicle type \"" + name + "\" defined no connections.");
			} else {
				this.connections = connectionList.AsReadOnly();
			}
		}

        public ReadOnlyCollection<Connection> Connections
        {
            get { return connections; }
        }
    }
}
