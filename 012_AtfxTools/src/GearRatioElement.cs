/*
 * Describes the GearRatio application element, an AoAny-based element that carries a gear number
 * and its ratio for a vehicle. GetElementDefinition declares GearNumber and Ratio with explicit
 * Long and Double types, plus a relation to Vehicle whose inverse name is GearRatios.
 * GetXmlForInstance writes one instance using the id drawn from the IdTracker at construction.
 */
using System;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using System.Xml.Linq;

#pragma warning disable 1591

#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

internal class GearRatioElement : ElementBase
{

    private readonly string m_name;

    private readonly int m_gearNumber;

    private readonly int m_id;

    private readonly double m_ratio;

    public GearRatioElement(string name, int gearNumber, double ratio, IdTracker idTracker)
    {
        // The id comes from the tracker under the "GearRatio" key before any other field is set.
        m_id = idTracker.GetNextId(ElementName);
        m_name = name;
        m_gearNumber = gearNumber;
        m_ratio = ratio;
    }

    public const string ElementName = "GearRatio";

    public const string BaseType = "AoAny";

    public override int Id => m_id;

    /// <summary>
    /// Set by the owner before serialization. It is written as the Vehicle relation value, and an
    /// unset property writes 0.
    /// </summary>
    public int VehicleId { get; set; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement("application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetApplicationAttribute(ElementName, dm, ac, "GearNumber", null, null, null, OdsDataType.Long),
            GetApplicationAttribute(ElementName, dm, ac, "Ratio", null, null, null, OdsDataType.Double),
            GetRelationAttribute("Vehicle", "Vehicle", null, 1, "1", "GearRatios", ElementName, ac)
            );
    }

    protected override XElement GetXmlForInstance()
    {
        // The ratio goes through FormatDoubleForXml with argument 8, while the integer fields are
        // passed as they are. MimeType resolves to "application/x-asam.aoany.gearratio".
        var gearRatioElement = NewXElement(ElementName,
                                        NewXElement("Id", m_id),
                                        NewXElement("Name", m_name),
                                        NewXElement("MimeType", "application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
                                        NewXElement("GearNumber", m_gearNumber),
                                        NewXElement("Ratio", FormatDoubleForXml(m_ratio, 8)),
                                        NewXElement("Vehicle", VehicleId)
                                        );
        return gearRatioElement;
    }
}

#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

#pragma warning restore 1591
