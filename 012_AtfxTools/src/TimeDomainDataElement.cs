/*
 * Writes the ASAM submatrix element that groups a measurement's local columns.
 * GetElementDefinition declares the element's attributes and its two relations, and
 * GetXmlForInstance writes one instance. The id is fixed at construction. Callers set
 * MeasurementId, MaxDataIndex and LocalColumnIds before the instance XML is built, because that
 * XML writes them as the measurement reference, the row count and the column id list.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// Declares the "SubMatrix" element that holds the time domain data of a measurement: the local
/// columns whose values lie in the binary component file.
/// </summary>
internal class TimeDomainDataElement : ElementBase
{
    public const string ElementName = "SubMatrix";

    public const string BaseType = "AoSubmatrix";

    private readonly string name;

    private readonly int id;

    public TimeDomainDataElement(string name, IdTracker idTracker)
    {
        // The id comes from the tracker under the ElementName key, so submatrix ids are counted
        // apart from other elements' ids.
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
    }

    public override int Id => this.id;

    public int MeasurementId { get; set; }

    /// <summary>
    /// The highest zero-based row index over all local columns; the submatrix has one row more.
    /// </summary>
    public int MaxDataIndex { get; set; }

    public IEnumerable<int> LocalColumnIds { get; set; }

    /// <summary>
    /// Each relation is paired with its inverse name: SubMatrices on the measurement side and
    /// SubMatrix on the local column side.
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
            GetApplicationAttribute(ElementName, dm, ac, "NumberOfRows", "number_of_rows"),
            GetRelationAttribute("Measurement", "Measurement", "measurement", 1, "1", "SubMatrices", ElementName, ac),
            GetRelationAttribute("LocalColumns", "LocalColumn", "local_columns", 1, "Many", "SubMatrix", ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        // NumberOfRows is MaxDataIndex + 1, so a highest index of 999 gives 1000 rows.
        return NewXElement(
            ElementName,
            NewXElement("Id", this.id),
            NewXElement("Name", this.name),
            NewXElement("MimeType", $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
            NewXElement("NumberOfRows", this.MaxDataIndex + 1),
            NewXElement("Measurement", this.MeasurementId),
            NewXElement("LocalColumns", GetSpaceDelimitedIdList(this.LocalColumnIds)));
    }
}
