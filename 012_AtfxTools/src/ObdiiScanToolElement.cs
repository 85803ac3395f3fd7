/*
 * Models an OBD-II scan tool that belongs to one test equipment record and lists the PIDs it
 * reads. Its id comes from the IdTracker at construction. The test equipment id and the PID ids
 * are set later and are serialized as they stand when GetXmlForInstance runs.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal class ObdiiScanToolElement : ElementBase
{
	public const string ElementName = "ObdiiScanTool";
	/// <summary>
	/// Used by both the definition and the instance XML, so the relation name and the tag that
	/// carries the PID ids stay identical.
	/// </summary>
	public const string ObdiiPidsRelation = "ObdiiPids";
	public const string BaseType = "AoTestEquipment";
	private readonly string name;
	private readonly int id;
	private IEnumerable<int> pidIds;
	private int testEquipmentId;

	public ObdiiScanToolElement(string scanToolName, IdTracker idGenerator)
	{
		this.name = scanToolName;
		this.id = idGenerator.GetNextId(ElementName);
	}

	public override int Id
	{
		get { return this.id; }
	}

	public IEnumerable<int> ObdiiPidIds
	{
		get { return this.pidIds; }
		set { this.pidIds = value; }
	}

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
			ElementBase.GetRelationAttribute("TestEquipment", "TestEquipment", null, 1, "1", ElementName, ElementName, ac),
			ElementBase.GetRelationAttribute(ObdiiPidsRelation, "ObdiiPid", null, 0, "Many", ElementName, ElementName, ac));
	}

	protected override XElement GetXmlForInstance()
	{
		// The MimeType becomes "application/x-asam.aotestequipment.obdiiscantool". ObdiiPidIds
		// here and ObdiiScanToolId on each ObdiiPidElement are separate setters, so each side of
		// the link is written from its own value.
		return ElementBase.NewXElement(
			ElementName,
			ElementBase.NewXElement("Id", this.Id),
			ElementBase.NewXElement("Name", this.name),
			ElementBase.NewXElement("MimeType", @"application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
			ElementBase.NewXElement("TestEquipment", this.testEquipmentId),
			ElementBase.NewXElement(ObdiiPidsRelation, ElementBase.GetSpaceDelimitedIdList(this.ObdiiPidIds)));
	}
}
