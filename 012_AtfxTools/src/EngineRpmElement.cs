/*
 * Describes the EngineRpm application element, which is derived from AoTestDevice. It carries an
 * enum-valued TachInput attribute and a based relation to TestEquipment. Declaring TachInput also
 * makes GetApplicationAttribute declare the TachInputType enumeration. The instance XML writes the
 * enum value by its ATFX name. Its id comes from the IdTracker under the "EngineRpm" name.
 */
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;

internal class EngineRpmElement : ElementBase
{
    public const string ElementName = "EngineRpm";

    public const string BaseType = "AoTestDevice";

    private readonly string name;

    private readonly TachInputType tachInput;

    private readonly int id;

    public EngineRpmElement(string name, TachInputType tachInput, IdTracker idTracker)
    {
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
        this.tachInput = tachInput;
    }

    public override int Id => this.id;

    public int TestEquipment { get; set; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        var result = ElementBase.NewXElement(
            "application_element",
            ElementBase.NewXElement("name", ElementName),
            ElementBase.NewXElement("basetype", EngineRpmElement.BaseType),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "TachInput", obligatory: ObligatoryStatus.Optional, dataType: AtfxTools.OdsDataType.Enum, enumType: typeof(TachInputType)),
            ElementBase.GetRelationAttribute("TestEquipment", "TestEquipment", "parent_equipment", 1, "1", ElementName,  ElementName,  ac));

        return result;
    }

    protected override XElement GetXmlForInstance()
    {
        var result = ElementBase.NewXElement(
            EngineRpmElement.ElementName,
            ElementBase.NewXElement("Id", this.id),
            ElementBase.NewXElement("Name", this.name),
            ElementBase.NewXElement("MimeType", $"application/x-asam.{EngineRpmElement.BaseType.ToLowerInvariant()}.{EngineRpmElement.ElementName.ToLowerInvariant()}"),
            ElementBase.NewXElement("TachInput", this.tachInput.GetAtfxName()),
            ElementBase.NewXElement("TestEquipment", this.TestEquipment));

        return result;
    }
}
