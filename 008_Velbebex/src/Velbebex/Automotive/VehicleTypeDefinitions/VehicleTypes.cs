/*
 * Builds a vehicle type catalogue from vehicle type definition XML. The stream and XmlDocument
 * overloads first turn the XML into a NamedNode tree with VehicleTypesXmlReader, then pass that
 * tree to the node overload. ParseVehicleTypes walks the tree recursively, turning each Category
 * into a nested VehicleCategory and each VehicleType into a VehicleType. Vehicle types that fail
 * validation are logged and left out, so the rest still load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Linq;
using QuavoRix;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;

namespace Velbebex.Automotive.VehicleTypeDefinitions
{
	public class VehicleTypes : VehicleCategory
	{
		/// <exception cref="VehicleTypeDefinitionInvalidException">Cannot load vehicle type definition.</exception>
		public static VehicleTypes Load(Stream vehicleTypeDefinitionXmlStream, Stream? xmlToImportFrom = null, string languageToLoad = "en-US")
		{
			return Load(VehicleTypesXmlReader.LoadVehicleTypes(vehicleTypeDefinitionXmlStream, xmlToImportFrom, languageToLoad));
		}

		/// <exception cref="VehicleTypeDefinitionInvalidException">Cannot load vehicle type definition.</exception>
		public static VehicleTypes Load(XmlDocument vehicleTypeDefinitionXmlDocument, XmlDocument? xmlDocumentToImportFrom = null, string languageToLoad = "en-US")
		{
			return Load(VehicleTypesXmlReader.LoadVehicleTypes(vehicleTypeDefinitionXmlDocument, xmlDocumentToImportFrom, languageToLoad));
		}

		/// <exception cref="VehicleTypeDefinitionInvalidException">Cannot load vehicle type definition.</exception>
		public static VehicleTypes Load(NamedNode vehicleTypesNode)
		{
			// Only a root named "VehicleTypes" is parsed; any other root yields an empty catalogue
			// with no node instead of an exception. An XML document without a root element also
			// reaches the parse path, because the reader then returns an empty node named
			// "VehicleTypes".
			if (vehicleTypesNode.Name == "VehicleTypes")
			{
				var categoriesAndTypes = ParseVehicleTypes(vehicleTypesNode);
				VehicleTypes vehicleTypes = new VehicleTypes(vehicleTypesNode, string.Empty, categoriesAndTypes.VehicleTypes, categoriesAndTypes.Categories);

				return vehicleTypes;
			}
			else
			{
				return new VehicleTypes(null, string.Empty, Array.Empty<VehicleType>(), Array.Empty<VehicleCategory>());
			}
		}

		internal VehicleTypes(NamedNode? vehicleTypesNode, string name, VehicleType[] vehicleTypes, VehicleCategory[] vehicleCategories)
			: base(vehicleTypesNode, name, vehicleTypes, vehicleCategories)
		{ }

		internal static VehicleCatalog ParseVehicleTypes(NamedNode parentNode)
		{
			List<VehicleType> loadedVehicleTypes = new List<VehicleType>();
			List<VehicleCategory> loadedVehicleCategories = new List<VehicleCategory>();

			// Children with other names are ignored, and the kept children stay in document order.
			foreach (NamedNode childListChild in parentNode.ChildNodes.Where(node => node.Name.In("Category", "VehicleType")))
			{
				// A null result skips the child. This happens when there is no "Name" child, or
				// when "Name" is a plain NamedNode because the element had attributes or child
				// elements.
				string? childListChildName = childListChild.ChildNodes.GetNodeValue("Name");
				if (childListChildName == null)
					continue;

				if (childListChild.Name == "Category")
				{
					// Recursion gives each category its own nested types and subcategories, to any
					// depth.
					var catAndTypes = ParseVehicleTypes(childListChild);
					loadedVehicleCategories.Add(new VehicleCategory(childListChild, childListChildName,
						catAndTypes.VehicleTypes, catAndTypes.Categories));
				}
				else if (childListChild.Name == "VehicleType")
				{
					VehicleType? loadedVehicleType = null;

					// A definition error in one type is traced at Info level and that type is
					// dropped, so loading continues.
					try
					{
						loadedVehicleType = new VehicleType(childListChild, childListChildName);
					}
					catch (VehicleTypeDefinitionInvalidException e)
					{
						Tracer.WriteLine(TraceLevel.Info, "(Vehicle type: " + childListChildName + ") " + e.Message, true);
					}

					if (loadedVehicleType != null)
					{
						loadedVehicleTypes.Add(loadedVehicleType);
					}
				}
			}

			return new VehicleCatalog(loadedVehicleTypes.ToArray(), loadedVehicleCategories.ToArray());
		}
	}
}
