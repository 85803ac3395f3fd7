/*
 * Describes a parameter set in ATFX form. The static definition declares its attributes and its
 * links to the measurement, its measurement quantities and its parameters. The instance writer
 * emits one set with its version and linked ids. The name and exporter version are fixed at
 * construction, and the linked ids are set afterwards, once the related objects exist.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// Declares the "ParameterSet" element: the set of NVH parameters (type, weighting, filter ...)
/// that describes how the measurement quantities were acquired, stamped with the exporter version.
/// </summary>
internal class SubmatrixElement : ElementBase
{
    public const string ElementName = "ParameterSet";

    public const string BaseType = "AoParameterSet";

    private readonly string name;

    private readonly string version;

    private readonly int id;

    public SubmatrixElement(string name, IdTracker idTracker, string exporterVersion)
    {
        // The id is drawn once from the tracker under "ParameterSet".
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
        this.version = exporterVersion;
    }

    public override int Id => this.id;

    /// <summary>
    /// Written as the "Measurement" link; it stays 0 if never set.
    /// </summary>
    public int MeasurementId { get; set; }

    /// <summary>
    /// Written in the "Parameters" tag. Each listed parameter writes this set's id back through its
    /// own SubmatrixId, so the caller keeps the two sides in step.
    /// </summary>
    public IEnumerable<int> ApplicationAttributeIds { get; set; }

    public IEnumerable<int> MeasurementQuantityIds { get; set; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // The Measurement and MeasurementQuantity relations pass null as their base relation,
        // while Parameters names "parameters".
        return NewXElement(
            "application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetApplicationAttribute(ElementName, dm, ac, "Version", "version"),
            GetRelationAttribute("Measurement", "Measurement", null, 1, "1", ElementName, ElementName, ac),
            GetRelationAttribute("MeasurementQuantity", "MeasurementQuantity", null, 0, "Many", ElementName, ElementName, ac),
            GetRelationAttribute("Parameters", "Parameter", "parameters", 0, "Many", ElementName, ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        // The MIME type reads "application/x-asam.aoparameterset.parameterset". The Version tag
        // carries the exporter version exactly as it was passed in.
        return NewXElement(
            ElementName,
            NewXElement("Id", this.id),
            NewXElement("Name", this.name),
            NewXElement("MimeType", $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
            NewXElement("Version", this.version),
            NewXElement("Measurement", this.MeasurementId),
            NewXElement("MeasurementQuantity", GetSpaceDelimitedIdList(this.MeasurementQuantityIds)),
            NewXElement("Parameters", GetSpaceDelimitedIdList(this.ApplicationAttributeIds)));
    }
}
