using System;
using System.Collections.Generic;
using System.Text;
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;

namespace Velbebex.Automotive.VehicleTypeDefinitionTrees
{
	/// <summary>
	/// Tree node linked only by parent, last child and sibling pointers; children are kept in
	/// insertion order and a node has no direct first-child link.
	/// </summary>
	public class NamedNode
	{
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		public NamedNode(string name)
		{
			Argument.ThrowIfNull(name, nameof(name));
			Name = name;
		}

		/// <summary>
		/// Child list is anchored at the last child, so appending is constant time while finding
		/// the first child walks back through every sibling.
		/// </summary>
		public NamedNode LastChild { get; protected set; }
		public NamedNode PreviousSibling { get; protected set; }
		public NamedNode NextSibling { get; protected set; }
		public NamedNode Parent { get; protected set; }

		/// <exception cref="ArgumentNullException">An attempt is made to set the name to <see langword="null"/>.</exception>
		public string Name
		{
			get { return m_name; }
			set { Argument.ThrowIfNull(value, nameof(value)); m_name = value; }
		}

		/// <summary>
		/// Plain nodes never carry a value; reading gives null and setting throws, so only
		/// NodeWithValue holds text.
		/// </summary>
		public virtual string? Value
		{
			get { return null; }
			set { throw new NotSupportedException("NamedNode cannot have its value set (Name:" + Name + ")."); }
		}

		/// <summary>
		/// Returns <see langword="true"/> if this node has a previous sibling.
		/// </summary>
		public bool PreviousSiblingExists
		{
			get { return (PreviousSibling != null); }
		}

		/// <summary>
		/// Returns <see langword="true"/> if this node has a next sibling.
		/// </summary>
		public bool NextSiblingExists
		{
			get { return (NextSibling != null); }
		}

		/// <summary>
		/// Returns <see langword="true"/> if this node has child nodes.
		/// </summary>
		public bool ChildNodesExist
		{
			get { return (LastChild != null); }
		}

		/// <summary>
		/// Returns <see langword="true"/> if this node has no parent node.
		/// </summary>
		public bool IsRootNode
		{
			get { return (Parent == null); }
		}

		/// <summary>
		/// Walks back from the last child, so cost grows with the number of children; null when
		/// there are none.
		/// </summary>
		public NamedNode? FirstChild
		{
			get
			{
				NamedNode? firstChild = null;

				if (ChildNodesExist)
				{
					firstChild = LastChild;

					while (firstChild!.PreviousSiblingExists)
						firstChild = firstChild.PreviousSibling;
				}

				return firstChild;
			}
		}

		/// <summary>
		/// Returns a <see cref="Velbebex.Automotive.VehicleTypeDefinitionHandling.ChildNodes"/> structure that allows iterating over this node's child nodes.
		/// </summary>
		public ChildNodes ChildNodes
		{
			get { return new ChildNodes(this); }
		}

		/// <summary>
		/// Returns a child node with the specified <paramref name="childNodeName"/>, or <see langword="null"/> if no such child node exists.
		/// </summary>
		public NamedNode? this[string childNodeName]
		{
			get { return GetChildByName(childNodeName); }
		}

		/// <summary>
		/// Adds <paramref name="child"/> to the list of child nodes.  The child node becomes the last child node of this node.
		/// Returns the node that was added to the list.
		/// </summary>
		public NamedNode AddChildNode(NamedNode child)
		{
			// A node is either a leaf with a value or a container, never both.
			if (this is NodeWithValue)
				throw new ArgumentException("Nodes with values cannot also have child nodes.", nameof(child));

			// Update the current last child node's NextSibling property.
			NamedNode? lastChildBeforeInsert = LastChild;

			// Update the LastChild property.
			LastChild = child;

			// Set child node properties.
			child.Parent = this;
			// The child's old Parent and sibling links are overwritten without unlinking it from
			// any earlier parent, so a node must be added to only one parent, once.
			child.PreviousSibling = lastChildBeforeInsert;

			if (lastChildBeforeInsert != null)
				lastChildBeforeInsert.NextSibling = child;

			return child;
		}

		public void AddChildNodes(params NamedNode[] nodes)
		{
			foreach (NamedNode child in nodes)
			{
				AddChildNode(child);
			}
		}

		/// <summary>
		/// Adds <paramref name="sibling"/> to the list of child nodes of this node's parent node.
		/// </summary>
		public NamedNode AddSibling(NamedNode sibling)
		{
			// Throws NullReferenceException on a root node, which has no parent.
			Parent!.AddChildNode(sibling);
			return sibling;
		}

		/// <summary>
		/// Returns a child node with the specified <paramref name="name"/>, or <see langword="null"/> if no such child node exists.
		/// Performs a case-sensitive search.
		/// </summary>
		public NamedNode? GetChildByName(string name)
		{
			// Returns the first match in document order when several children share a name.
			for (NamedNode? childNode = FirstChild; childNode != null; childNode = childNode.NextSibling)
			{
				if (childNode.Name == name)
					return childNode;
			}

			return null;
		}

		/// <summary>
		/// Returns a child node's value, or <see langword="null"/> if no such child node or child node value exists.
		/// </summary>
		public string? GetChildNodeValue(string name)
		{
			NamedNode? child = this[name];

			return child?.Value;
		}

		/// <summary>
		/// Performs a depth-first search of the tree, starting at the current node, and examines all nodes whose names match the specified
		/// <paramref name="path"/>.
		/// </summary>
		/// <param name="path">
		/// A path through the tree of nodes.  Paths consist of node names, with forward or backslashes between parent and child nodes.  Each node's name can
		/// have one or more matchers that allow a subset of nodes to be searched.  A matcher allows only child nodes having a name/value pair that you
		/// specify to be considered.
		/// <para/>
		/// If <paramref name="pathIncludesThisNode"/> is <see langword="true"/>, the starting node MUST match the initial path element (taking any matchers
		/// into account), and the first path element corresponds to the starting node.  If <paramref name="pathIncludesThisNode"/> is <see langword="false"/>,
		/// the initial path element specifies a child node of the starting node.
		/// <para/>
		/// A matcher is defined as a left paren followed by one or more comma-separated one-line XML strings in the format [Name="Value"], followed
		/// by a right paren.  If a vehicle type definitions XML file contains the following:
		/// <code>
		/// &lt;Asset Name="ApForDieselEngines"&gt;
		///		&lt;AbsoluteAssetPath&gt;VehicleTypeDefinitions\Asset-ApForDiesel.VehicleTypeDefinitions.xml&lt;/AbsoluteAssetPath&gt;
		///		&lt;Type ID="VAPSLEEP" /&gt;
		///		&lt;Type ID="VAPSLPCE" /&gt;
		///		&lt;Type ID="VAP2EXEN" /&gt;
		///		&lt;Type ID="VAP2MAIN" /&gt;
		///		&lt;Type ID="VAP2PANL" /&gt;
		///		&lt;Type ID="VAPSERVC" /&gt;
		/// &lt;/Asset&gt;
		/// </code>
		/// any element path with direct child node having name "Type" having a matching ID attribute can have a matcher attached.  For instance, the path
		/// "Type(ID="VAPSERVC")" would consider only nodes that match this matcher, whereas the path "Type" would consider all nodes whose name is "Type".
		/// </param>
		/// <param name="pathIncludesThisNode">
		/// If <see langword="true"/>, the first element of <paramref name="path"/> corresponds to the node on which ForEachNodeWithPath() is called;
		/// otherwise, the first path element corresponds to a child node of that node.
		/// </param>
		/// <param name="nodeFoundFunction">
		/// Called each time a node is found that matches the specified path.  The method returns <see langword="true"/> to continue the search,
		/// <see langword="false"/> to stop it.
		/// </param>
		public void ForEachNodeWithPath(string path, bool pathIncludesThisNode, NodeFoundFunction nodeFoundFunction)
		{
			// Both separators are accepted, so a name cannot contain either slash. Split never
			// returns an empty array, so the length check below never exits; an empty path gives
			// one empty element.
			string[] pathElements = path.Split('/', '\\');
			if (pathElements.Length <= 0)
				return;

			// Strips the matcher text from each element in place, so the names compared below are
			// the bare names.
			List<NodeNameAndValueMatchingFunction>[] pathMatchers = ParsePathMatchers(pathElements);
			if (pathIncludesThisNode)
			{
				string firstPathElementName = pathElements[0];

				if ((Name == firstPathElementName) && NodeMatchesAllMatchers(this, pathMatchers[0]))
				{
					if (pathElements.Length > 1)
						FindNodesInNextLevelInPath(path, pathElements, pathMatchers, 1, nodeFoundFunction);
					else
					{
						// Found match for this node - no need to check child nodes.
						NamedNode[] parentNodes = GetParentNodes(immediateParentPrecedesOthersInResult: false, alsoIncludeThisNode: true, pathElements.Length);
						nodeFoundFunction(path, this, parentNodes);
					}
				}
			}
			else
				FindNodesInNextLevelInPath(path, pathElements, pathMatchers, 0, nodeFoundFunction);
		}

		/// <summary>
		/// Returns <see langword="true"/> if this node has a child node path of <paramref name="path"/>.  Each node along the specified path can have
		/// matchers attached that refine the search.
		/// </summary>
		/// <param name="path">
		/// A path through the tree of nodes.  Paths consist of node names, with forward or backslashes between parent and child nodes.  Each node's name can
		/// have one or more matchers that allow a subset of nodes to be searched.  A matcher allows only child nodes having a name/value pair that you
		/// specify to be considered.
		/// <para/>
		/// If <paramref name="pathIncludesThisNode"/> is <see langword="true"/>, the starting node MUST match the initial path element (taking any matchers
		/// into account), and the first path element corresponds to the starting node.  If <paramref name="pathIncludesThisNode"/> is <see langword="false"/>,
		/// the initial path element specifies a child node of the starting node.
		/// <para/>
		/// A matcher is defined as a left paren followed by one or more comma-separated one-line XML strings in the format [Name="Value"], followed
		/// by a right paren.  If an assets XML file contains the following:
		/// <code>
		/// &lt;Asset Name="ApForDieselEngines"&gt;
		///		&lt;AbsoluteAssetPath&gt;VehicleTypeDefinitions\Asset-ApForDiesel.VehicleTypeDefinitions.xml&lt;/AbsoluteAssetPath&gt;
		///		&lt;Type ID="VAPSLEEP" /&gt;
		///		&lt;Type ID="VAPSLPCE" /&gt;
		///		&lt;Type ID="VAP2EXEN" /&gt;
		///		&lt;Type ID="VAP2MAIN" /&gt;
		///		&lt;Type ID="VAP2PANL" /&gt;
		///		&lt;Type ID="VAPSERVC" /&gt;
		/// &lt;/Asset&gt;
		/// </code>
		/// any element path with direct child node having name "Type" having a matching ID attribute can have a matcher attached.  For instance, the path
		/// "Type(ID="VAPSERVC")" would consider only nodes that match this matcher, whereas the path "Type" would consider all nodes whose name is "Type".
		/// </param>
		/// <param name="pathIncludesThisNode">
		/// If <see langword="true"/>, the first element of <paramref name="path"/> corresponds to this node; otherwise, the first path element corresponds
		/// to a child node of this node.
		/// </param>
		/// <seealso cref="GetNodeAtPath"/>
		/// <seealso cref="GetNodesWithPath"/>
		public bool PathExists(string path, bool pathIncludesThisNode = true)
		{
			return (GetNodeAtPath(path, pathIncludesThisNode) != null);
		}

		
		/// <summary>
		/// Searches the tree_node and all its children, until a node whose name matches the specified <paramref name="path"/> (respecting any matchers
		/// in <paramref name="path"/>) is found.
		/// </summary>
		/// <param name="path">
		/// A path through the tree of nodes.  Paths consist of node names, with forward or backslashes between parent and child nodes.  Each node's name can
		/// have one or more matchers that allow a subset of nodes to be searched.  A matcher allows only child nodes having a name/value pair that you
		/// specify to be considered.
		/// <para/>
		/// If <paramref name="pathIncludesThisNode"/> is <see langword="true"/>, the starting node MUST match the initial path element (taking any matchers
		/// into account), and the first path element corresponds to the starting node.  If <paramref name="pathIncludesThisNode"/> is <see langword="false"/>,
		/// the initial path element specifies a child node of the starting node.
		/// <para/>
		/// A matcher is defined as a left paren followed by one or more comma-separated one-line XML strings in the format [Name="Value"], followed
		/// by a right paren.  If an assets XML file contains the following:
		/// <code>
		/// &lt;Asset Name="ApForDieselEngines"&gt;
		///		&lt;AbsoluteAssetPath&gt;VehicleTypeDefinitions\Asset-ApForDiesel.VehicleTypeDefinitions.xml&lt;/AbsoluteAssetPath&gt;
		///		&lt;Type ID="VAPSLEEP" /&gt;
		///		&lt;Type ID="VAPSLPCE" /&gt;
		///		&lt;Type ID="VAP2EXEN" /&gt;
		///		&lt;Type ID="VAP2MAIN" /&gt;
		///		&lt;Type ID="VAP2PANL" /&gt;
		///		&lt;Type ID="VAPSERVC" /&gt;
		/// &lt;/Asset&gt;
		/// </code>
		/// any element path with direct child node having name "Type" having a matching ID attribute can have a matcher attached.  For instance, the path
		/// "Type(ID="VAPSERVC")" would consider only nodes that match this matcher, whereas the path "Type" would consider all nodes whose name is "Type".
		/// </param>
		/// <param name="pathIncludesThisNode">
		/// If <see langword="true"/>, the first element of <paramref name="path"/> corresponds to this node; otherwise, the first path element corresponds
		/// to a child node of this node.
		/// </param>
		/// <seealso cref="NamedNode.PathExists"/>
		/// <seealso cref="NamedNode.GetNodesWithPath"/>
		public NamedNode? GetNodeAtPath(string path, bool pathIncludesThisNode = true)
		{
			NamedNode? foundNode = null;

			// Returning false stops the search at the first match in depth-first order.
			ForEachNodeWithPath(path, pathIncludesThisNode, (String foundPath, NamedNode node, NamedNode[] parentNodes) =>
			{
				foundNode = node;
				return false;
			});

			return foundNode;
		}


		/// <summary>
		/// Searches the tree_node and all of its children, until all nodes whose names match the specified <paramref name="path"/> (respecting any matchers
		/// in <paramref name="path"/>) have been found, and returns the matching node structures in an array.
		/// </summary>
		/// <param name="path">
		/// A path through the tree of nodes.  Paths consist of node names, with forward or backslashes between parent and child nodes.  Each node's name can
		/// have one or more matchers that allow a subset of nodes to be searched.  A matcher allows only child nodes having a name/value pair that you
		/// specify to be considered.
		/// <para/>
		/// If <paramref name="pathIncludesThisNode"/> is <see langword="true"/>, the starting node MUST match the initial path element (taking any matchers
		/// into account), and the first path element corresponds to the starting node.  If <paramref name="pathIncludesThisNode"/> is <see langword="false"/>,
		/// the initial path element specifies a child node of the starting node.
		/// <para/>
		/// A matcher is defined as a left paren followed by one or more comma-separated one-line XML strings in the format [Name="Value"], followed
		/// by a right paren.  If an assets XML file contains the following:
		/// <code>
		/// &lt;Asset Name="ApForDieselEngines"&gt;
		///		&lt;AbsoluteAssetPath&gt;VehicleTypeDefinitions\Asset-ApForDiesel.VehicleTypeDefinitions.xml&lt;/AbsoluteAssetPath&gt;
		///		&lt;Type ID="VAPSLEEP" /&gt;
		///		&lt;Type ID="VAPSLPCE" /&gt;
		///		&lt;Type ID="VAP2EXEN" /&gt;
		///		&lt;Type ID="VAP2MAIN" /&gt;
		///		&lt;Type ID="VAP2PANL" /&gt;
		///		&lt;Type ID="VAPSERVC" /&gt;
		/// &lt;/Asset&gt;
		/// </code>
		/// any element path with direct child node having name "Type" having a matching ID attribute can have a matcher attached.  For instance, the path
		/// "Type(ID="VAPSERVC")" would consider only nodes that match this matcher, whereas the path "Type" would consider all nodes whose name is "Type".
		/// </param>
		/// <param name="pathIncludesThisNode">
		/// If <see langword="true"/>, the first element of <paramref name="path"/> corresponds to this node; otherwise, the first path element corresponds
		/// to a child node of this node.
		/// </param>
		/// <seealso cref="NamedNode.PathExists"/>
		/// <seealso cref="NamedNode.GetNodeAtPath"/>
		public NamedNode[] GetNodesWithPath(string path, bool pathIncludesThisNode = true)
		{
			List<NamedNode> foundNodes = new List<NamedNode>();

			// Returning true keeps searching so every match is collected in depth-first order.
			ForEachNodeWithPath(path, pathIncludesThisNode, (String foundPath, NamedNode foundNode, NamedNode[] parentNodes) =>
			{
				foundNodes.Add(foundNode);
				return true;
			});

			return foundNodes.ToArray();
		}

		/// <summary>
		/// Returns an array of the current node's parent nodes.
		/// </summary>
		public NamedNode[] GetParentNodes(bool immediateParentPrecedesOthersInResult, bool alsoIncludeThisNode, int maximumNumberOfParentsToReturn = Int32.MaxValue)
		{
			// The limit counts parents only; including this node raises it by one so this node
			// does not use up a parent slot.
			int maximumNumberOfParentsToGetAndRetain = maximumNumberOfParentsToReturn;

			List<NamedNode> parents = new List<NamedNode>();

			if (alsoIncludeThisNode)
			{
				parents.Add(this);
				maximumNumberOfParentsToGetAndRetain++;
			}

			// For example, with a limit of 2 and this node included, this node and two ancestors
			// are returned.
			for (NamedNode? nextParent = Parent; (nextParent != null) && (parents.Count < maximumNumberOfParentsToGetAndRetain); nextParent = nextParent.Parent)
			{
				parents.Add(nextParent);
			}

			// Ancestors are collected nearest first; reversing puts the root-most first and this
			// node last.
			if (immediateParentPrecedesOthersInResult == false)
				parents.Reverse();

			return parents.ToArray();
		}


		private static bool NodeMatchesAllMatchers(NamedNode currentPathElementNode, List<NodeNameAndValueMatchingFunction>? matchers)
		{
			// A null list means the element had no matchers, and the node passes.
			if (matchers != null)
			{
				// All matchers must match for the node to successfully pass.
				foreach (NodeNameAndValueMatchingFunction matcher in matchers)
				{
					if (matcher(currentPathElementNode) == false)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// In the path element, formatted as [ChildNode(AnotherChildNode="Value",AnotherChildNodeName2="Value 2")], the child node name match criteria
		/// is [AnotherChildNode=Value,AnotherChildNodeName2=Value 2].  The child node match criteria is specified as a comma-separated list.  Each
		/// match criterion consists of a child node name followed by an = followed by a string containing the value to match, surrounded by
		/// quotes (").
		/// </summary>
		private static List<NodeNameAndValueMatchingFunction>[] ParsePathMatchers(string[] pathElements)
		{
			// Entries stay null for elements without matchers, which NodeMatchesAllMatchers
			// accepts.
			List<NodeNameAndValueMatchingFunction>[] matchers = new List<NodeNameAndValueMatchingFunction>[pathElements.Length];

			for (int elementNumber = 0; elementNumber < pathElements.Length; elementNumber++)
			{
				matchers[elementNumber] = ParsePathMatchers(pathElements[elementNumber], out var unmatchedPathWithoutMatchers);
				pathElements[elementNumber] = unmatchedPathWithoutMatchers;
			}

			return matchers;
		}

		/// <summary>
		/// In the path element, formatted as [ChildNode(AnotherChildNode="Value",AnotherChildNodeName2="Value 2")], the child node name match criteria
		/// is [AnotherChildNode=Value,AnotherChildNodeName2=Value 2].  The child node match criteria is specified as a comma-separated list.  Each
		/// match criterion consists of a child node name followed by an = followed by a string containing the value to match, surrounded by
		/// quotes (").
		/// </summary>
		private static List<NodeNameAndValueMatchingFunction>? ParsePathMatchers(string pathElement, out string unmatchedPathElementWithoutMatchers)
		{
			List<NodeNameAndValueMatchingFunction>? matchers = null;

			unmatchedPathElementWithoutMatchers = pathElement;

			// Only the first '(' and the last ')' count; text after the ')' is dropped along with
			// the matcher.
			int matchStart = pathElement.IndexOf('(');
			if (matchStart >= 0)
			{
				int matchEnd = pathElement.LastIndexOf(')');
				if (matchEnd > matchStart)
				{
					unmatchedPathElementWithoutMatchers = pathElement.Remove(matchStart);

					StringBuilder nameBuilder = new StringBuilder(pathElement.Length);
					StringBuilder valueBuilder = new StringBuilder(pathElement.Length);

					int index = matchStart + 1;
					while (true)
					{
						bool foundEquals = false;
						while (index < matchEnd)
						{
							char c = pathElement[index++];
							if (c == '=')
							{
								foundEquals = true;
								break;
							}
							nameBuilder.Append(c);
						}

						// Parsing stops at the first malformed criterion, and the criteria already
						// parsed are kept. For example, (A="1",B) keeps only A="1".
						if ((foundEquals == false) || (index >= matchEnd) || (pathElement[index] != '\"'))
						{
							return matchers;
						}
						index++;

						bool foundDoubleQuote = false;
						while (index < matchEnd)
						{
							char c = pathElement[index];
							if (c == '\"')
							{
								// A doubled quote inside a value stands for one literal quote, as
								// in A="x""y" matching x"y.
								if (((index + 1) < matchEnd) && (pathElement[index + 1] == '\"'))
								{
									valueBuilder.Append('\"');
									index += 2;
									continue;
								}

								index++;
								foundDoubleQuote = true;
								break;
							}
							else
								valueBuilder.Append(c);

							index++;
						}

						if (foundDoubleQuote == false)
						{
							return matchers;
						}

						NodeNameAndValueMatchingFunction matcher = CreateMatcher(nameBuilder.ToString(), valueBuilder.ToString());
						if (matchers == null)
							matchers = new List<NodeNameAndValueMatchingFunction>();
						matchers.Add(matcher);

						// Criteria must be separated by a comma with no space; anything else ends
						// parsing.
						if ((index >= matchEnd) || (pathElement[index] != ','))
						{
							return matchers;
						}
						index++;

						nameBuilder.Clear();
						valueBuilder.Clear();
					}
				}
			}

			return matchers;
		}

		/// <summary>
		/// Matches when any direct child that holds a value has this exact name and value; the
		/// comparison is ordinal and case-sensitive.
		/// </summary>
		private static NodeNameAndValueMatchingFunction CreateMatcher(string nameToMatch, string valueToMatch)
		{
			return delegate (NamedNode foundNode)
			{
				for (NamedNode? child = foundNode.LastChild; child != null; child = child.PreviousSibling)
				{
					if (child is NodeWithValue valueNode)
					{
						if (valueNode.Name == nameToMatch)
						{
							if (valueNode.Value == valueToMatch)
								return true;
						}
					}
				}

				return false;
			};
		}


		/// <returns>
		/// <see langword="false"/> if the loop aborted case (processing should stop), <see langword="true"/> if completed.
		/// </returns>
		private bool FindNodesInNextLevelInPath(string path, string[] pathElements, List<NodeNameAndValueMatchingFunction>[] pathMatchers,
			int pathIndex, NodeFoundFunction nodeFoundFunction)
		{
			String currentPathElementName = pathElements[pathIndex];
			List<NodeNameAndValueMatchingFunction>? currentPathMatchers = pathMatchers[pathIndex];

			for (NamedNode? child = FirstChild; child != null; child = child.NextSibling)
			{
				// Several children may share a name; each one is searched, so one path can match
				// many nodes.
				if (child.Name == currentPathElementName)
				{
					if (NodeMatchesAllMatchers(child, currentPathMatchers))
					{
						int nextPathIndex = pathIndex + 1;

						if (nextPathIndex < pathElements.Length)
						{
							if (child.FindNodesInNextLevelInPath(path, pathElements, pathMatchers, nextPathIndex, nodeFoundFunction) == false)
								return false;
						}
						else
						{
							// Found match for this node.
							NamedNode[] parentNodes = child.GetParentNodes(immediateParentPrecedesOthersInResult: false, alsoIncludeThisNode: true, pathElements.Length);

							// Inform the caller that a node has been found.
							if (nodeFoundFunction(path, child, parentNodes) == false)
								return false;
						}
					}
				}
			}

			return true;
		}

		private string m_name;
	}
}
