/*
 * Describes the CustomerDetails application element, which is derived from AoAny. It declares Id,
 * Name and MimeType as explicitly obligatory base attributes, adds three string attributes for
 * customer data, and declares one relation to NvhTest. Instance XML copies the name, phone number
 * and address from the CustomerDetails object given at construction. Its id comes from the
 * IdTracker under the "CustomerDetails" name, and the caller sets NvhTest before serialization.
 */
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;

internal class CustomerDetailsElement : ElementBase
{
    public const string ElementName = "CustomerDetails";

    public const string BaseType = "AoAny";

    private readonly string name;

    private readonly CustomerDetails customerDetails;

    private readonly int id;

    public CustomerDetailsElement(string name, CustomerDetails customerDetails, IdTracker idTracker)
    {
        this.name = name;
        this.customerDetails = customerDetails;
        this.id = idTracker.GetNextId(ElementName);
    }

    public override int Id => this.id;

    public int NvhTest { get; set; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        var result = ElementBase.NewXElement(
            "application_element",
            ElementBase.NewXElement("name", ElementName),
            ElementBase.NewXElement("basetype", CustomerDetailsElement.BaseType),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Id", "id", ObligatoryStatus.Obligatory),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Name", "name", ObligatoryStatus.Obligatory),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type", ObligatoryStatus.Obligatory),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "CustomerName", dataType: AtfxTools.OdsDataType.String),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "PhoneNumber", dataType: AtfxTools.OdsDataType.String),
            ElementBase.GetApplicationAttribute(ElementName, dm, ac, "Address", dataType: AtfxTools.OdsDataType.String),
            ElementBase.GetRelationAttribute("NvhTest", "NvhTest", null, 1, "1", ElementName, ElementName, ac));

        return result;
    }

    protected override XElement GetXmlForInstance()
    {
        var result = ElementBase.NewXElement(
            CustomerDetailsElement.ElementName,
            ElementBase.NewXElement("Id", this.Id),
            ElementBase.NewXElement("Name", this.name),
            ElementBase.NewXElement("MimeType", $"application/x-asam.{CustomerDetailsElement.BaseType.ToLowerInvariant()}.{CustomerDetailsElement.ElementName.ToLowerInvariant()}"),
            ElementBase.NewXElement("CustomerName", this.customerDetails.Name),
            ElementBase.NewXElement("PhoneNumber", this.customerDetails.PhoneNumber),
            ElementBase.NewXElement("Address", this.customerDetails.Address),
            ElementBase.NewXElement("NvhTest", this.NvhTest));

        return result;
    }
}
