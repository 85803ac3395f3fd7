/*
 * Describes the Measurement application element, which ties a test, its equipment, measurement
 * quantities, submatrices, vehicles and parameter sets together by id. The object owns only its
 * name and an id taken from the IdTracker at construction. Every relation value comes from
 * properties that the caller fills before GetXmlForInstance serializes the instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

#pragma warning disable 1591

#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

internal class MeasurementElement : ElementBase
{
    public MeasurementElement(string name, IdTracker idTracker)
    {
        m_name = name;
        // The id is taken under the "Measurement" key.
        m_id = idTracker.GetNextId(ElementName);
    }

    public override int Id => m_id;

    private readonly string m_name;

    private readonly int m_id;

    /// <summary>
    /// The id lists are turned into space-delimited strings at serialization, and the int
    /// properties write 0 if never set. All of them therefore need values before GetXmlForInstance
    /// runs.
    /// </summary>
    public IEnumerable<int> MeasurementQuantityIds { get; set; }

    public IEnumerable<int> SubMatrixIds { get; set; }

    public IEnumerable<int> ParameterSetIds { get; set; }

    public int VehiclesUnderTestCount { get; set; }

    public int NvhTestId { get; set; }

    public int TestEquipmentId { get; set; }

    public const string ElementName = "Measurement";

    public const string BaseType = "AoMeasurement";

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // NvhTest and TestEquipment are declared with 1 and "1" as their multiplicity arguments,
        // and the other relations with "Many". NvhTest and VehiclesUnderTest name their inverse
        // relations "Measurements", while the rest pass the element name.
        return NewXElement("application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetRelationAttribute("NvhTest", "NvhTest", "test", 1, "1", "Measurements", ElementName, ac),
            GetRelationAttribute("TestEquipment", "TestEquipment", "equipments", 1, "1", ElementName, ElementName, ac),
            GetRelationAttribute("MeasurementQuantities", "MeasurementQuantity", "measurement_quantities", 1, "Many", ElementName, ElementName, ac),
            GetRelationAttribute("SubMatrices", "SubMatrix", "submatrices", 0, "Many", ElementName, ElementName, ac),
            GetRelationAttribute("VehiclesUnderTest", "Vehicle", "units_under_test", 0, "Many", "Measurements", ElementName, ac),
            GetRelationAttribute("ParameterSet", "ParameterSet", null, 0, "Many", ElementName, ElementName, ac)
            );
    }

    protected override XElement GetXmlForInstance()
    {
        // Unlike the other elements, the MimeType ends in ".streamed" rather than the element
        // name, giving "application/x-asam.aomeasurement.streamed". The VehiclesUnderTest field is
        // filled from VehiclesUnderTestCount.
        var measurementElement = NewXElement(ElementName,
                                    NewXElement("Id", m_id),
                                    NewXElement("Name", m_name),
                                    NewXElement("MimeType", "application/x-asam." + BaseType.ToLowerInvariant() + ".streamed"),
                                    NewXElement("NvhTest", NvhTestId),
                                    NewXElement("TestEquipment", TestEquipmentId),
                                    NewXElement("MeasurementQuantities", GetSpaceDelimitedIdList(MeasurementQuantityIds)),
                                    NewXElement("SubMatrices", GetSpaceDelimitedIdList(SubMatrixIds)),
                                    NewXElement("VehiclesUnderTest", VehiclesUnderTestCount),
                                    NewXElement("ParameterSet", GetSpaceDelimitedIdList(ParameterSetIds))
                                    );
        return measurementElement;
    }
}

#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

#pragma warning restore 1591
