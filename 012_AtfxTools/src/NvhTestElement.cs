/*
 * Describes a single test record that groups measurements and points at one customer details
 * record. The id is taken from the IdTracker at construction. The measurement and customer details
 * ids are set afterwards by the caller, and GetXmlForInstance writes them as they are at call
 * time. GetElementDefinition supplies the matching schema entry, with Notes declared optional.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal class NvhTestElement : ElementBase
{
	public const string ElementName = "NvhTest";
	public const string BaseType = "AoTest";
	private readonly int id;
	private readonly string notes;
	/// <summary>
	/// Written as one space-delimited list under the Measurements tag.
	/// </summary>
	private IEnumerable<int> measurementIds;
	private int customerDetailsId;

	public NvhTestElement(string notes, IdTracker idGenerator)
	{
		this.id = idGenerator.GetNextId(ElementName);
		this.notes = notes;
	}

	public IEnumerable<int> MeasurementIds
	{
		get { return this.measurementIds; }
		set { this.measurementIds = value; }
	}

	public int CustomerDetailsId
	{
		get { return this.customerDetailsId; }
		set { this.customerDetailsId = value; }
	}

	public override int Id
	{
		get { return this.id; }
	}

	public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
	{
		return ElementBase.NewXElement(
			"application_element",
			ElementBase.NewXElement("name", ElementName),
			ElementBase.NewXElement("basetype", BaseType),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Notes", obligatory: ObligatoryStatus.Optional, dataType: OdsDataType.String),
			ElementBase.GetRelationAttribute("Measurements", "Measurement", "children", 1, "Many", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute("CustomerDetails", "CustomerDetails", null, 1, "1", ElementName, ElementName, ac));
	}

	protected override XElement GetXmlForInstance()
	{
		// Name is the constant ElementName, so every instance is named "NvhTest", and the MimeType
		// becomes "application/x-asam.aotest.nvhtest". Notes is added without a null check, so it
		// is passed through as given to the constructor.
		return ElementBase.NewXElement(
			ElementName,
			ElementBase.NewXElement("Id", this.id),
			ElementBase.NewXElement("Name", ElementName),
			ElementBase.NewXElement("MimeType", @"application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
			ElementBase.NewXElement("Notes", this.notes),
			ElementBase.NewXElement("Measurements", ElementBase.GetSpaceDelimitedIdList(this.MeasurementIds)),
			ElementBase.NewXElement("CustomerDetails", this.customerDetailsId));
	}
}
