/*
 * Represents one OBD-II parameter id taken from component data, linked to a unit, a scan tool and
 * optionally a measurement quantity. The constructor rejects component data without a PID and
 * substitutes empty strings for a missing description or formula. The three relation ids are set
 * later by the caller. GetXmlForInstance writes the PID in both decimal and hexadecimal form, and
 * GetElementDefinition declares the matching attributes and relations.
 */
using System;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal class ObdiiPidElement : ElementBase
{
	public const string ElementName = "ObdiiPid";
	public const string BaseType = "AoAny";
	private readonly string name;
	private readonly int pidId;
	private readonly string pidDescription;
	private readonly string pidFormula;
	private readonly int id;
	private int scanToolId;
	/// <summary>
	/// Stays 0 unless a measurement quantity is linked; GetXmlForInstance treats 0 as no link.
	/// </summary>
	private int measurementQuantityId;
	private int unitId;

	public ObdiiPidElement(IComponentData componentData, IdTracker idGenerator)
	{
		// Checked before GetNextId runs, so component data without a PID throws without consuming
		// an id from the IdTracker.
		if (!componentData.ObdiiPidId.HasValue)
		{
			throw new Exception("Component data must contain a OBDII PID value to write a ObdiiPid element");
		}

		this.name = componentData.Name;
		this.id = idGenerator.GetNextId(ElementName);
		this.pidId = componentData.ObdiiPidId.Value;
		// Null description and formula become empty strings, so the Description and Formula tags
		// get a string value in every case.
		this.pidDescription = componentData.PidDescription ?? string.Empty;
		this.pidFormula = componentData.PidFormula ?? string.Empty;
	}

	public override int Id
	{
		get { return this.id; }
	}

	public int UnitId
	{
		get { return this.unitId; }
		set { this.unitId = value; }
	}

	public int ObdiiScanToolId
	{
		get { return this.scanToolId; }
		set { this.scanToolId = value; }
	}

	public int MeasurementQuantityId
	{
		get { return this.measurementQuantityId; }
		set { this.measurementQuantityId = value; }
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
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "PidValue", obligatory: ObligatoryStatus.Optional, dataType: OdsDataType.Byte),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Base16PidValue", obligatory: ObligatoryStatus.Optional, dataType: OdsDataType.String),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Description", obligatory: ObligatoryStatus.Optional, dataType: OdsDataType.String),
			ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Formula", obligatory: ObligatoryStatus.Optional, dataType: OdsDataType.String),
			ElementBase.GetRelationAttribute("Unit", "Unit", null, 1, "1", "ObdiiPids", ElementName, ac),
			ElementBase.GetRelationAttribute("ObdiiScanTool", "ObdiiScanTool", null, 1, "1", "ObdiiPids", ElementName, ac),
			ElementBase.GetRelationAttribute("MeasurementQuantity", "MeasurementQuantity", null, 0, "1", ElementName, ElementName, ac));
	}

	protected override XElement GetXmlForInstance()
	{
		// PidValue is base 10, and Base16PidValue is uppercase hex padded to two digits: pidId 12
		// gives "12" and "0C", and pidId 255 gives "255" and "FF". When measurementQuantityId is
		// 0, null is passed in place of the MeasurementQuantity child.
		return ElementBase.NewXElement(
			ElementName,
			ElementBase.NewXElement("Id", this.Id),
			ElementBase.NewXElement("Name", this.name),
			ElementBase.NewXElement("MimeType", @"application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
			ElementBase.NewXElement("PidValue", Convert.ToString(this.pidId, 10)),
			ElementBase.NewXElement("Base16PidValue", Convert.ToString(this.pidId, 16).ToUpperInvariant().PadLeft(2, '0')),
			ElementBase.NewXElement("Description", this.pidDescription),
			ElementBase.NewXElement("Formula", this.pidFormula),
			ElementBase.NewXElement("Unit", this.unitId),
			ElementBase.NewXElement("ObdiiScanTool", this.scanToolId),
			this.measurementQuantityId != 0 ? ElementBase.NewXElement("MeasurementQuantity", this.measurementQuantityId) : null);
	}
}
