/*
 * Models one measured quantity for the ATFX output. The constructor fixes the name, ODS data type,
 * time flag and an id drawn from the IdTracker under ElementName. The relation ids are plain
 * settable properties that the caller fills in afterwards. GetElementDefinition emits the schema
 * entry for this element, and GetXmlForInstance serializes one instance using whatever relation
 * values are set when it runs; unset int ids still hold 0 at that point.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal class MeasurementQuantityElement : ElementBase
{
	public const string ElementName = "MeasurementQuantity";
	public const string BaseType = "AoMeasurementQuantity";
	private readonly OdsDataType odsDataType;
	private readonly int id;
	private readonly string name;
	/// <summary>
	/// True for the time axis column; such an instance gets neither a Channel nor an ObdiiPid link
	/// in GetXmlForInstance.
	/// </summary>
	private readonly bool isTimeComponent;
	/// <summary>
	/// Chooses the tag that channel is written under: when set, the value held in channel is
	/// emitted as ObdiiPid rather than Channel.
	/// </summary>
	private bool obdii;
	private int channel;
	private int unit;
	private int quantity;
	private int localColumn;
	private int measurementId;
	private IEnumerable<int> parameterSetIds;

	public MeasurementQuantityElement(IComponentData componentData, IdTracker idGenerator)
	{
		this.odsDataType = componentData.OdsDataType;
		this.isTimeComponent = componentData.IsTimeData;
		this.name = componentData.Name;
		this.id = idGenerator.GetNextId(ElementName);
	}

	public bool UsesObdiiPid
	{
		get { return this.obdii; }
		set { this.obdii = value; }
	}

	public int ChannelId
	{
		get { return this.channel; }
		set { this.channel = value; }
	}

	public int UnitId
	{
		get { return this.unit; }
		set { this.unit = value; }
	}

	public int QuantityId
	{
		get { return this.quantity; }
		set { this.quantity = value; }
	}

	public int LocalColumnId
	{
		get { return this.localColumn; }
		set { this.localColumn = value; }
	}

	public int MeasurementId
	{
		get { return this.measurementId; }
		set { this.measurementId = value; }
	}

	public IEnumerable<int> ParameterSetIds
	{
		get { return this.parameterSetIds; }
		set { this.parameterSetIds = value; }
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
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "DataType", "datatype"),
			ElementBase.GetRelationAttribute("Quantity", "Quantity", "quantity", 0, "1", "MeasurementQuantities", ElementName, ac),
			ElementBase.GetRelationAttribute("Unit", "Unit", "unit", 1, "1", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute("LocalColumn", "LocalColumn", "local_columns", 1, "1", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute("Measurement", "Measurement", "measurement", 1, "1", "MeasurementQuantities", ElementName, ac),
			ElementBase.GetRelationAttribute("ObdiiPid", "ObdiiPid", null, 0, "1", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute("Channel", "Channel", null, 0, "1", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute("ParameterSet", "ParameterSet", null, 0, "Many", ElementName, ElementName, ac));
	}

	protected override XElement GetXmlForInstance()
	{
		// The MimeType suffix here is ".streamed", giving
		// "application/x-asam.aomeasurementquantity.streamed" instead of the element-name suffix
		// the other elements use; DataType is the string form of the ODS type captured at
		// construction.
		var element = ElementBase.NewXElement(
			ElementName,
			ElementBase.NewXElement("Id", this.id),
			ElementBase.NewXElement("Name", this.name),
			ElementBase.NewXElement("MimeType", @"application/x-asam." + BaseType.ToLowerInvariant() + ".streamed"),
			ElementBase.NewXElement("DataType", AtfxTypeConversion.ConvertOdsDataTypeToString(this.odsDataType)),
			ElementBase.NewXElement("Unit", this.unit),
			ElementBase.NewXElement("Quantity", this.quantity),
			ElementBase.NewXElement("LocalColumn", this.localColumn),
			ElementBase.NewXElement("Measurement", this.measurementId));

		if (!this.isTimeComponent)
		{
			// The same channel field feeds either tag: with obdii true and channel 7 the output
			// holds ObdiiPid 7, otherwise Channel 7, so only one of the two links appears for a
			// non-time quantity.
			element.Add(ElementBase.NewXElement(this.obdii ? "ObdiiPid" : "Channel", this.channel));
		}

		// Written whether or not the quantity is a time component; GetSpaceDelimitedIdList turns
		// ids such as 3 and 5 into one space-delimited value.
		element.Add(ElementBase.NewXElement("ParameterSet", ElementBase.GetSpaceDelimitedIdList(this.parameterSetIds)));

		return element;
	}
}
