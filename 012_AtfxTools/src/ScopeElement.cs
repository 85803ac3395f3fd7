/*
 * Puts the oscilloscope into ATFX output as a piece of test equipment. A static definition
 * declares its attributes and its links to the parent equipment, the NVH boxes and the channels,
 * and an instance writer emits one object. The link ids are assigned after construction, once the
 * related objects exist, and are written under the tag names the definition declares.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// Declares the "Scope" element, the oscilloscope as a part of the test equipment, and writes one
/// instance of it. The NVH boxes and channels hang below it.
/// </summary>
internal class ScopeElement : ElementBase
{
    public const string ElementName = "Scope";

    public const string BaseType = "AoTestEquipmentPart";

    private readonly string name;

    private readonly int id;

    public ScopeElement(string name, IdTracker idTracker)
    {
        // The id is fixed at construction, taken from the tracker under "Scope".
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
    }

    public override int Id => this.id;

    /// <summary>
    /// Written as the "TestEquipment" link; it stays 0 if never set.
    /// </summary>
    public int TestEquipmentId { get; set; }

    /// <summary>
    /// Written space-delimited; an unset or empty list writes an empty tag.
    /// </summary>
    public IEnumerable<int> NvhBoxIds { get; set; }

    /// <summary>
    /// Written space-delimited in the "Channels" tag, in the same way as NvhBoxIds.
    /// </summary>
    public IEnumerable<int> ChannelIds { get; set; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // The NvhBoxes and Channels relations both use the base relation "children", so both kinds
        // of object sit below the scope, while "parent_equipment" ties the scope to its test
        // equipment.
        return NewXElement(
            "application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetRelationAttribute("TestEquipment", "TestEquipment", "parent_equipment", 1, "1", ElementName, ElementName, ac),
            GetRelationAttribute("NvhBoxes", "NvhBox", "children", 0, "Many", ElementName, ElementName, ac),
            GetRelationAttribute("Channels", "Channel", "children", 0, "Many", ElementName, ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        // The MIME type reads "application/x-asam.aotestequipmentpart.scope".
        return NewXElement(
            ElementName,
            NewXElement("Id", this.id),
            NewXElement("Name", this.name),
            NewXElement("MimeType", $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
            NewXElement("TestEquipment", this.TestEquipmentId),
            NewXElement("NvhBoxes", GetSpaceDelimitedIdList(this.NvhBoxIds)),
            NewXElement("Channels", GetSpaceDelimitedIdList(this.ChannelIds)));
    }
}
