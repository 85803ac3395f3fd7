/*
 * Describes the Channel application element, which is derived from AoTestDevice, covering both its
 * schema declaration and the XML for each instance. GetElementDefinition declares Id, Name and
 * MimeType over base attributes, plus four relations. The instance XML writes children with the
 * same names. Its id is taken from the IdTracker under the "Channel" name when the object is
 * constructed. The relation values are integers that the caller sets before serialization.
 */
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;

internal class ChannelElement : ElementBase
{
    public const string ElementName = "Channel";

    public const string BaseType = "AoTestDevice";

    private readonly string name;

    private readonly int id;

    public ChannelElement(string name, IdTracker idTracker)
    {
        this.name = name;
        this.id = idTracker.GetNextId(ElementName);
    }

    public override int Id => this.id;

    /// <summary>
    /// Scope, NvhBox, Unit and MeasurementQuantity default to 0 and are written as 0 if they are
    /// never set.
    /// </summary>
    public int Scope { get; set; }

    public int NvhBox { get; set; }

    public int Unit { get; set; }

    public int MeasurementQuantity { get; set; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        var result = ElementBase.NewXElement(
            "application_element",
            ElementBase.NewXElement("name", ElementName),
            ElementBase.NewXElement("basetype", ChannelElement.BaseType),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            ElementBase.GetRelationAttribute("Scope", "Scope", "parent_equipment_part",  1, "1", "Channels", ElementName,  ac),
            ElementBase.GetRelationAttribute("NvhBox", "NvhBox", null,  1, "1", "Channels", ElementName,  ac),
            ElementBase.GetRelationAttribute("Unit", "Unit", null,  1, "1", "Channels", ElementName,  ac),
            ElementBase.GetRelationAttribute("MeasurementQuantity", "MeasurementQuantity", null,  0, "1", ElementName,  ElementName,  ac));

        return result;
    }

    protected override XElement GetXmlForInstance()
    {
        var result = ElementBase.NewXElement(
            ChannelElement.ElementName,
            ElementBase.NewXElement("Id", this.Id),
            ElementBase.NewXElement("Name", this.name),
            ElementBase.NewXElement("MimeType", $"application/x-asam.{ChannelElement.BaseType.ToLowerInvariant()}.{ChannelElement.ElementName.ToLowerInvariant()}"),
            ElementBase.NewXElement("Scope", this.Scope),
            ElementBase.NewXElement("NvhBox", this.NvhBox),
            ElementBase.NewXElement("Unit", this.Unit),
            ElementBase.NewXElement("MeasurementQuantity", this.MeasurementQuantity));

        return result;
    }
}
