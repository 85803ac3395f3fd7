/*
 * Describes one ATFX parameter in two forms: a static definition that declares the element type
 * with its attributes and relations, and the instance XML written for each object. Instance tags
 * reuse the names the definition gives each attribute, so the two must be changed together. The id
 * comes from the shared IdTracker, under this element's name, when the object is built.
 */
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// Declares the "Parameter" element: one named value of the parameter set, written as text with
/// the ODS data type it is to be read as.
/// </summary>
internal class ApplicationAttributeElement : ElementBase
{
    public const string ElementName = "Parameter";

    public const string BaseType = "AoParameter";

    private readonly string name;

    private readonly OdsDataType dataType;

    private readonly string value;

    private readonly int id;

    public ApplicationAttributeElement(string name, OdsDataType dataType, string value, IdTracker idTracker)
    {
        // The id is fixed once, at construction, and never changes afterwards.
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
        this.dataType = dataType;
        this.value = value;
    }

    public override int Id => this.id;

    /// <summary>
    /// Written as the "ParameterSet" link and 0 unless set. The set lists its parameters
    /// separately, so the caller fills in both sides.
    /// </summary>
    public int SubmatrixId { get; set; }

    /// <summary>
    /// Each GetApplicationAttribute call pairs the tag name used in instance XML with an attribute
    /// name from the base type; for example, "Value" is declared as pvalue.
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
            GetApplicationAttribute(ElementName, dm, ac, "DataType", "parameter_datatype"),
            GetApplicationAttribute(ElementName, dm, ac, "Value", "pvalue"),
            GetRelationAttribute("ParameterSet", "ParameterSet", "parameter_set", 1, "1", "Parameters", ElementName, ac),
            GetRelationAttribute("Unit", "Unit", "unit", 0, "1", "Parameters", ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        // For this element the MIME type comes out as "application/x-asam.aoparameter.parameter".
        // The value is written exactly as given, and the DataType tag tells readers how to parse
        // it.
        return NewXElement(
            ElementName,
            NewXElement("Id", this.id),
            NewXElement("Name", this.name),
            NewXElement("MimeType", $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
            NewXElement("DataType", AtfxTypeConversion.ConvertOdsDataTypeToString(this.dataType)),
            NewXElement("Value", this.value),
            NewXElement("ParameterSet", this.SubmatrixId));
    }
}
