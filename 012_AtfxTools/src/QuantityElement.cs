using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// Declares the "Quantity" element: the physical quantity (acceleration, sound pressure ...) that
/// the measurement quantities of one recorded data set measure.
/// </summary>
internal class QuantityElement : ElementBase
{
    public const string ElementName = "Quantity";

    public const string BaseType = "AoQuantity";

    private readonly string name;

    private readonly string description;

    private readonly int id;

    public QuantityElement(string name, string description, IdTracker idTracker)
    {
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
        this.description = description;
    }

    public override int Id => this.id;

    /// <summary>
    /// The measurement quantities point here through their Quantity relation; this side of it is
    /// declared but not written.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(
            "application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetApplicationAttribute(ElementName, dm, ac, "Description", "description"),
            GetRelationAttribute("MeasurementQuantities", "MeasurementQuantity", "measurement_quantities", 0, "Many", "Quantity", ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        return NewXElement(
            ElementName,
            NewXElement("Id", this.id),
            NewXElement("Name", this.name),
            NewXElement("MimeType", $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
            NewXElement("Description", this.description));
    }
}
