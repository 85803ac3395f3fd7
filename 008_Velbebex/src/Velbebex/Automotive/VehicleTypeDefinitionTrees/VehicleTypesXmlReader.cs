using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using QuavoRix;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Common;

namespace Velbebex.Automotive.VehicleTypeDefinitionTrees
{
	/// <summary>
	/// Builds a NamedNode tree from vehicle type XML; elements with attributes or child elements
	/// become plain nodes, and leaf elements become value nodes.
	/// </summary>
	public static class VehicleTypesXmlReader
	{
		public static NamedNode LoadVehicleTypes(Stream xmlToLoad, Stream? xmlToImportFrom = null, string languageToLoad = "en-US")
		{
			XmlDocument xmlDocumentToLoad = new XmlDocument();
			xmlDocumentToLoad.Load(xmlToLoad);

			XmlDocument? xmlDocumentToImportFrom = null;
			if (xmlToImportFrom != null)
			{
				xmlDocumentToImportFrom = new XmlDocument();
				xmlDocumentToImportFrom.Load(xmlToImportFrom);
			}

			return LoadVehicleTypes(xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
		}

		/// <exception cref="VehicleTypeDefinitionInvalidException">Cannot load vehicle type definition.</exception>
		public static NamedNode LoadVehicleTypes(XmlDocument xmlDocumentToLoad, XmlDocument? xmlDocumentToImportFrom = null, string languageToLoad = "en-US")
		{
			NamedNode typeTree;

			// A document with no root element gives an empty VehicleTypes node instead of
			// throwing.
			XmlElement? rootElement = xmlDocumentToLoad.DocumentElement;
			if (rootElement != null)
			{
				typeTree = new NamedNode(rootElement.Name);
				// The language is trimmed once here because IsLanguageMatch compares it exactly
				// against trimmed entries.
				FillInTypesTree(rootElement, typeTree, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad.Trim());
			}
			else
				typeTree = new NamedNode("VehicleTypes");

			return typeTree;
		}

		/// <summary>
		/// For each child element of <paramref name="parentNode"/> that is named [PrivateSection], renames it to [ImportSection].
		/// </summary>
		public static void ReplacePrivateSectionsWithImportSectionDirectives(XmlNode parentNode)
		{
			List<XmlElement>? privateSections = null;

			// Matches are only collected during the walk, because replacing nodes while
			// enumerating ChildNodes would break the enumeration.
			foreach (XmlNode childNode in parentNode.ChildNodes)
			{
				if ((childNode is XmlElement childElement) && (childNode.Name == "PrivateSection") && (childNode.OwnerDocument != null))
				{
					privateSections ??= new List<XmlElement>();
					privateSections.Add(childElement);
				}

				if (childNode.ChildNodes.Count > 0)
				{
					ReplacePrivateSectionsWithImportSectionDirectives(childNode);
				}
			}

			if (privateSections != null)
			{
				foreach (XmlElement privateSection in privateSections)
				{
					// GetAttribute returns an empty string for a missing attribute, so the removal
					// branch is never reached and an unnamed section becomes an unnamed
					// ImportSection.
					String? sectionName = privateSection.GetAttribute("Name");

					if (sectionName != null)
					{
						XmlElement newImportSectionElement = privateSection.OwnerDocument!.CreateElement("ImportSection");
						newImportSectionElement.SetAttribute("Name", sectionName);

						// Replace the existing element.
						parentNode.ReplaceChild(newImportSectionElement, privateSection);
					}
					else
					{
						parentNode.RemoveChild(privateSection);
					}
				}
			}
		}



		private static readonly char[] languageSplitChars = new char[] { ',' };
		private static void FillInTypesTree(XmlElement parentXmlElement, NamedNode parentTreeNode, XmlDocument xmlDocumentToLoad, XmlDocument? xmlDocumentToImportFrom,
			string languageToLoad)
		{
			XmlNode? childNode = parentXmlElement.FirstChild;
			while (childNode != null)
			{
				if (childNode is XmlElement childElement)
				{
					// An ImportSection with no import document falls through and is loaded like an
					// ordinary element.
					if ((childElement.Name == "ImportSection") && (xmlDocumentToImportFrom != null))
						ImportSection(parentTreeNode, xmlDocumentToImportFrom, languageToLoad, childElement);
					else if (childElement.Name == "IncludeAsset")
						IncludeAsset(parentTreeNode, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad, childElement);
					else if (childElement.Name == "Asset")
					{
						// Assets are only loaded through IncludeAsset elements.
					}
					else
					{
						// A language variant only overrides a value that came before it; the
						// default element must come first in the XML.
						if (childElement.Attributes["Language"] is XmlAttribute languageAttribute)
							AddChildForAlternativeLanguageElement(parentTreeNode, languageToLoad, childElement, languageAttribute);
						else
						{
							// Text-only elements with attributes still become a plain node, and
							// their text is not kept.
							if (!childElement.HasChildElements())
							{
								if (childElement.Attributes.Count == 0)
									AddChildForSimpleElement(parentTreeNode, childElement);
								else
								{
									/* XmlElement with:
									 * - No child nodes, and
									 * - at least one attribute and no "Language" attribute
									 * 
									 * Add a child element for the element itself.  Add a child element for the element name, and add child elements for
									 * all of the attributes that exist:
									 * - If [<Value g00="h00">i00</Value>], add [<Value>i00</Value>] as a child element.  Add [<g00>h00</g00>] as a child of [<Value>].
								 	 * 
									 * - If [<Value g00="h00" g01="h01">i00</Value>], add [<Value>i00</Value>] as a child element.  Add [<g00>h00</g00>] as a child of [<Value>].
									 * Add [<g01>h01</g01>] as another child of [<Value>].  Result is [<Value><g00>h00</g00><g01>h01</g01></Value>]
									 */
									AddChildForElementWithAttributes(parentTreeNode, childElement, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
								}
							}
							else
							{
								// XmlElement with at least one child element.
								AddChildForElementWithAttributes(parentTreeNode, childElement, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
							}
						}
					}
				}

				childNode = childNode.NextSibling;
			}
		}

		private static void AddChildForSimpleElement(NamedNode parentTreeNode, XmlElement elementWithoutAttributesOrChildNodes)
		{
			// <Value>i00</Value> will create a child Value node with value i00.
			NodeWithValue valueNode = new NodeWithValue(elementWithoutAttributesOrChildNodes.Name, elementWithoutAttributesOrChildNodes.InnerText);
			// InnerText joins all descendant text, including comments and whitespace.
			parentTreeNode.AddChildNode(valueNode);
		}

		private static void AddChildForElementWithAttributes(NamedNode parentTreeNode, XmlElement elementWithAttributes, XmlDocument xmlDocumentToLoad,
			XmlDocument? xmlDocumentToImportFrom, string languageToLoad)
		{
			/* XmlElement with:
			 * - At least one attribute and any number of child nodes
			 * 
			 * Add a child element for the element itself.  Add a child element for the element name, and add child elements for all of the attributes
			 * that exist:	
			 * - If [<Value g00="h00">i00</Value>], add [<Value>i00</Value>] as a child element.  Add [<g00>h00</g00>] as a child of [<Value>].
			 * 
			 * - If [<Value g00="h00" g01="h01">i00</Value>], add [<Value>i00</Value>] as a child element.  Add [<g00>h00</g00>] as a child of [<Value>].
			 * Add [<g01>h01</g01>] as another child of [<Value>].  Result is [<Value><g00>h00</g00><g01>h01</g01></Value>]
			 * 
			 * - If [<Value g00="h00">i00<Other a="b">c</Other></Value>], add [<Value>i00</Value>] as a child node.  Add [<g00>h00</g00>] as a child of [<Value>].
			 * Add [<Other a="b">c</Other>] as another child of [<Value>].  Result is [<Value><g00>h00</g00><Other a="b">c</Other></Value>]
			 */

			// The element itself.
			NamedNode elementNode = new NamedNode(elementWithAttributes.Name);
			parentTreeNode.AddChildNode(elementNode);

			// Attributes become value children ahead of the element's own children, so matchers
			// can filter on them.
			foreach (XmlAttribute attribute in elementWithAttributes.Attributes)
			{
				NodeWithValue attributeAsNodeWithValue = new NodeWithValue(attribute.Name, attribute.Value);
				elementNode.AddChildNode(attributeAsNodeWithValue);
			}

			FillInTypesTree(elementWithAttributes, elementNode, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
		}

		private static void AddChildForAlternativeLanguageElement(NamedNode parentTreeNode, string languageToLoad,
			XmlElement childElementThatMightDependOnLanguage, XmlAttribute languageAttribute)
		{
			// If [<Value Language="en-GB">i00</Value>], look for [<Value>N</Value>] to update its value with i00 if "en-GB" is contained within the Language
			// attribute's value, where N is any string.
			if (childElementThatMightDependOnLanguage.HasChildElements())
			{
				Tracer.WriteLine(TraceLevel.Warning, childElementThatMightDependOnLanguage.Name + " element has child elements and a Language attribute.  It will be ignored.", true);
				return;
			}

			if (IsLanguageMatch(languageToLoad, languageAttribute.Value))
			{
				// Searches backward so the nearest earlier sibling with the same name is the one
				// replaced; with no match the variant is dropped.
				NamedNode? previousValueNode = parentTreeNode.LastChild;
				while (previousValueNode != null)
				{
					if (previousValueNode is NodeWithValue previousNodeWithValue)
					{
						if (previousValueNode.Name == childElementThatMightDependOnLanguage.Name)
						{
							previousNodeWithValue.Value = childElementThatMightDependOnLanguage.InnerText;
							return;
						}
					}

					previousValueNode = previousValueNode.PreviousSibling;
				}
			}
		}

		private static void IncludeAsset(NamedNode parentTreeNode, XmlDocument xmlDocumentToLoad, XmlDocument? xmlDocumentToImportFrom, string languageToLoad, XmlElement assetElement)
		{
			if (assetElement.HasChildElements())
				Tracer.WriteLine(TraceLevel.Warning, assetElement.Name + " element has child elements.  They will be ignored.", true);

			String assetNameToInclude = assetElement.GetAttribute("Name");
			if (StringTools.IsEmpty(assetNameToInclude))
				Tracer.WriteLine(TraceLevel.Warning, assetElement.Name + " element specified without asset name.", true);
			else
			{
				XmlElement? assetElementToInclude = FindAssetElementWithName(xmlDocumentToLoad, assetNameToInclude);
				if (assetElementToInclude != null)
					FillInTypesTree(assetElementToInclude, parentTreeNode, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
				else
					Tracer.WriteLine(TraceLevel.Warning, assetElement.Name + ": asset " + assetNameToInclude + " was not found.", true);
			}
		}

		private static void ImportSection(NamedNode parentTreeNode, XmlDocument xmlDocumentToImportFrom, string languageToLoad, XmlElement importSectionElement)
		{
			if (importSectionElement.HasChildElements())
				Tracer.WriteLine(TraceLevel.Warning, importSectionElement.Name + " element has child elements.  They will be ignored.", true);

			String assetNameToInclude = importSectionElement.GetAttribute("Name");
			if (StringTools.IsEmpty(assetNameToInclude))
				Tracer.WriteLine(TraceLevel.Warning, importSectionElement.Name + " element specified without section name.", true);
			else
			{
				XmlElement? assetElementToInclude = FindPrivateSectionElementWithName(xmlDocumentToImportFrom, assetNameToInclude);
				if (assetElementToInclude != null)
					FillInTypesTree(assetElementToInclude, parentTreeNode, xmlDocumentToImportFrom, xmlDocumentToImportFrom, languageToLoad);
				else
					Tracer.WriteLine(TraceLevel.Warning, importSectionElement.Name + ": asset " + assetNameToInclude + " was not found.", true);
			}
		}

		private static XmlElement? FindAssetElementWithName(XmlDocument xmlDocumentToSearch, String assetName)
		{
			return xmlDocumentToSearch.FindFirstChildElementWhere((XmlElement childElement) => childElement.Name == "Asset" && childElement.GetAttribute("Name") == assetName, true);
		}

		private static XmlElement? FindPrivateSectionElementWithName(XmlDocument xmlDocumentToSearch, String assetName)
		{
			return xmlDocumentToSearch.FindFirstChildElementWhere((XmlElement childElement) => childElement.Name == "PrivateSection" && childElement.GetAttribute("Name") == assetName, true);
		}

		private static bool IsLanguageMatch(string language, string languagesSupported)
		{
			// The attribute holds a comma list such as "en-GB, en-US"; matching ignores case.
			string[] splitSupported = languagesSupported.Split(languageSplitChars, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < splitSupported.Length; i++)
			{
				string supportedLang = splitSupported[i].Trim();

				if (System.StringComparer.OrdinalIgnoreCase.Compare(language, supportedLang) == 0)
					return true;
			}

			return false;
		}
	}
}
