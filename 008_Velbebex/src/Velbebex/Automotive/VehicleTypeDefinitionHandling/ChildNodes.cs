using System.Collections;
using System.Collections.Generic;
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitionHandling
{
	/// <summary>
	/// Lightweight view over one node's children; it holds no copy, so later changes to the tree
	/// show up in it.
	/// </summary>
	public readonly struct ChildNodes : IEnumerable<NamedNode>
	{
		public ChildNodes(NamedNode parentNode)
		{
			m_parentNode = parentNode;
		}

		public NamedNode? First
		{
			get { return m_parentNode.FirstChild; }
		}

		public NamedNode? Last
		{
			get { return m_parentNode.LastChild; }
		}

		public NamedNode? this[string nodeName]
		{
			get { return m_parentNode.GetChildByName(nodeName); }
		}

		public string? GetNodeValue(string name)
		{
			return m_parentNode.GetChildNodeValue(name);
		}

		/// <summary>
		/// Counts by walking the sibling list, so each call costs time in proportion to the number
		/// of children.
		/// </summary>
		public int GetCount()
		{
			int count = 0;

			for (NamedNode? childNode = Last; childNode != null; childNode = childNode.PreviousSibling)
				count++;

			return count;
		}

		/// <summary>
		/// Allows using the <see langword="foreach"/> statement on an instance of this type.
		/// </summary>
		IEnumerator<NamedNode> IEnumerable<NamedNode>.GetEnumerator()
		{
			return new ChildNodesEnumerator(First);
		}

		/// <summary>
		/// Allows using the <see langword="foreach"/> statement on an instance of this type.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ChildNodesEnumerator(First);
		}

		private readonly NamedNode m_parentNode;
	}
}
