using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;

/// <summary>
/// Describes a box that holds the channels of a recorded data set.
/// </summary>
internal class NvhBoxElement : ElementBase
{
	/// <summary>
	/// The schema name and base type here must match the names used in the instance XML and in the
	/// relations declared by other elements.
	/// </summary>
	public const string ElementName = "NvhBox";
	public const string BaseType = "AoTestDevice";

	private readonly string name;
	private readonly string device;
	private readonly string sensor;
	private readonly string notes;
	private readonly string location;
	private readonly Orientation? orientation;
	private readonly int id;
	private IEnumerable<int> channelIds;
	private int scopeId;
	private int testEquipmentId;

	/// <summary>
	/// Initializes a new instance of the <see cref="NvhBoxElement"/> class.
	/// </summary>
	/// <param name="recordedDataSet"><see cref="RecordedDataSet"/> being written to ASAM ATFX</param>
	/// <param name="idGenerator">The <see cref="IdTracker"/></param>
	public NvhBoxElement(RecordedDataSet recordedDataSet, IdTracker idGenerator)
	{
		// The id is taken in the constructor, so ids follow the order in which these boxes are
		// built.
		this.id = idGenerator.GetNextId(ElementName);
		this.name = recordedDataSet.NvhBoxName;
		this.device = recordedDataSet.InterfaceName;
		this.sensor = recordedDataSet.SensorName;
		this.notes = recordedDataSet.NvhNotes;
		this.location = recordedDataSet.NvhLocation;
		this.orientation = recordedDataSet.Orientation;
	}

	/// <summary>
	/// Gets or sets the ids of the channels that exist in this <see cref="NvhBoxElement"/>.
	/// </summary>
	public IEnumerable<int> ChannelIds
	{
		get { return this.channelIds; }
		set { this.channelIds = value; }
	}

	/// <summary>
	/// Gets the id number of the <see cref="NvhBoxElement"/>.
	/// </summary>
	public override int Id
	{
		get { return this.id; }
	}

	/// <summary>
	/// Gets or sets the id of the parent object of this <see cref="NvhBoxElement"/>
	/// </summary>
	public int ScopeId
	{
		get { return this.scopeId; }
		set { this.scopeId = value; }
	}

	/// <summary>
	/// Gets or sets the id of the <see cref="TestEquipmentElement"/> object associated with this <see cref="NvhBoxElement"/>
	/// </summary>
	public int TestEquipmentId
	{
		get { return this.testEquipmentId; }
		set { this.testEquipmentId = value; }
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
			ElementBase.GetApplicationAttribute(
				ElementName,
				dm,
				ac,
				"Interface",
				obligatory: ObligatoryStatus.Optional,
				dataType: OdsDataType.String),
			ElementBase.GetApplicationAttribute(
				ElementName,
				dm,
				ac,
				"Sensor",
				obligatory: ObligatoryStatus.Optional,
				dataType: OdsDataType.String),
			ElementBase.GetApplicationAttribute(
				ElementName,
				dm,
				ac,
				"Notes",
				obligatory: ObligatoryStatus.Optional,
				dataType: OdsDataType.String),
			ElementBase.GetApplicationAttribute(
				ElementName,
				dm,
				ac,
				"Location",
				obligatory: ObligatoryStatus.Optional,
				dataType: OdsDataType.String),
			ElementBase.GetApplicationAttribute(
				ElementName,
				dm,
				ac,
				"Orientation",
				obligatory: ObligatoryStatus.Optional,
				dataType: OdsDataType.Enum,
				enumType: typeof(Orientation)),
			ElementBase.GetRelationAttribute("Scope", "Scope", "parent_equipment_part", 1, "1", "NvhBoxes", ElementName, ac),
			ElementBase.GetRelationAttribute("Channels", "Channel", "children", 1, "Many", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute("TestEquipment", "TestEquipment", "parent_equipment", 1, "1", "NvhBoxes", ElementName, ac));
	}

	protected override XElement GetXmlForInstance()
	{
		var element = ElementBase.NewXElement(
			ElementName,
			ElementBase.NewXElement("Id", this.Id),
			ElementBase.NewXElement("Name", this.name),
			ElementBase.NewXElement("MimeType", @"application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()));

		// Interface and Notes are optional attributes and are left out when null.
		if (this.device != null)
		{
			element.Add(ElementBase.NewXElement("Interface", this.device));
		}

		// Sensor and Location are added even when null, unlike Interface and Notes, which are
		// checked first.
		element.Add(ElementBase.NewXElement("Sensor", this.sensor));

		if (this.notes != null)
		{
			element.Add(ElementBase.NewXElement("Notes", this.notes));
		}

		element.Add(ElementBase.NewXElement("Location", this.location));
		// Orientation is declared as an enum attribute and is written by its ATFX name, not its
		// numeric value.
		if (this.orientation.HasValue)
		{
			element.Add(ElementBase.NewXElement("Orientation", AtfxHelper.GetAtfxName(this.orientation.Value)));
		}

		// Scope and TestEquipment are declared with a minimum of 1, so they must be set before the
		// XML is built. When they are left unset, the int default of 0 is written.
		element.Add(ElementBase.NewXElement("Scope", this.scopeId));
		// Channels is declared as "Many", so the ids are written as one space-delimited list.
		element.Add(ElementBase.NewXElement("Channels", ElementBase.GetSpaceDelimitedIdList(this.ChannelIds)));
		element.Add(ElementBase.NewXElement("TestEquipment", this.testEquipmentId));

		return element;
	}
}
