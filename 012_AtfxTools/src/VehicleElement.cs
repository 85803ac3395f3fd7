/*
 * Turns a Vehicle description into ATFX XML in two parts. The static GetElementDefinition builds
 * the application_element schema entry for "Vehicle" with base type AoUnitUnderTest, its
 * attributes and its GearRatio and Measurement relations. The GetXmlForInstance override emits one
 * Vehicle element filled from the Vehicle info. The Id is drawn once from the IdTracker in the
 * constructor, while GearRatioIds and MeasurementId are settable and read only when instance XML
 * is built, so set them before that call. The three custom pulley ratio groups are appended last,
 * and only when they carry data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;

/// <summary>
/// Instance model class
/// </summary>
/// <remarks>
/// element = Vehicle
/// type = AoUnitUnderTest
/// </remarks>
internal class VehicleElement : ElementBase
{
    // element type
    public const string ElementName = "Vehicle";
    /// <summary>
    /// ODS base type written into the schema entry and, lowercased, into each instance's MimeType.
    /// </summary>
    public const string BaseType = "AoUnitUnderTest";

    // fields
    private readonly string _Name;
    /// <summary>
    /// Source of every vehicle attribute value written by GetXmlForInstance, including the three
    /// custom pulley ratio groups.
    /// </summary>
    private readonly Vehicle _Info;

    /// <summary>
    /// Fixed at construction and readonly, so the Id returned here and the one written to XML never
    /// differ across calls.
    /// </summary>
    private readonly int _Id;
    public override int Id { get { return _Id; } }

    /// <summary>
    /// Ids of related GearRatio instances, written space-delimited into the GearRatios relation
    /// element; the schema declares this relation with bounds 0 and "Many".
    /// </summary>
    public IEnumerable<int> GearRatioIds { get; set; }
    /// <summary>
    /// Single Id written into the Measurements relation element; it is read when GetXmlForInstance
    /// runs, not at construction.
    /// </summary>
    public int MeasurementId { get; set; }

    public int SequenceNumber { get; set; }

    /// <summary>
    /// constructor
    /// </summary>
    public VehicleElement(string Name, Vehicle info, IdTracker idTracker)
    {
        // Requests the Id under the key "Vehicle" (ElementName); the tracker decides the value and
        // this class only stores it.
        _Id = idTracker.GetNextId(ElementName);

        _Name = Name;
        _Info = info;
    }

    /// <summary>
    /// Static, so the schema entry is built without an instance. Attribute names here must match
    /// the child names written by GetXmlForInstance and AddOptionalPulleyRatio, e.g.
    /// "CustomPulleyRatio" + 1 + "ShortDesc" gives CustomPulleyRatio1ShortDesc. Id, Name and
    /// MimeType pass lower-case base names. The vehicle attributes pass null and Optional, except
    /// Cylinders, which passes neither. GearRatios points to GearRatio, and Measurements points to
    /// Measurement with VehiclesUnderTest as its counterpart.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        var elementDef =
            NewXElement("application_element",
                NewXElement("name", ElementName),
                NewXElement("basetype", BaseType),
                GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
                GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
                GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
                GetApplicationAttribute(ElementName, dm, ac, "Make", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "Model", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "VIN", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "Year", null, ObligatoryStatus.Optional, dataType: OdsDataType.Short),
                GetApplicationAttribute(ElementName, dm, ac, "TransmissionType", null, ObligatoryStatus.Optional, dataType: OdsDataType.Enum, enumType: typeof(TransmissionType)),
                GetApplicationAttribute(ElementName, dm, ac, "DriveTrainType", null, ObligatoryStatus.Optional, dataType: OdsDataType.Enum, enumType: typeof(DriveTrainType)),
                GetApplicationAttribute(ElementName, dm, ac, "EngineConfiguration", null, ObligatoryStatus.Optional, dataType: OdsDataType.Enum, enumType: typeof(EngineConfiguration)),
                GetApplicationAttribute(ElementName, dm, ac, "Cylinders", dataType: OdsDataType.Short),
                GetApplicationAttribute(ElementName, dm, ac, "RearDiffRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "FrontTires", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "RearTires", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "TireCorrectionFactor", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "FinalDriveRatioForGears1To4", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "FinalDriveRatioForGears5To6", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "TransferRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "CrankshaftPulleyRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "WaterPumpPulleyRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "AlternatorPulleyRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "PowerSteeringPulleyRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "AcCompressorPulleyRatio", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio1", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio2", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio3", null, ObligatoryStatus.Optional, dataType: OdsDataType.Double),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio1Description", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio2Description", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio3Description", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio1ShortDesc", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio2ShortDesc", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "CustomPulleyRatio3ShortDesc", null, ObligatoryStatus.Optional, dataType: OdsDataType.String),
                GetApplicationAttribute(ElementName, dm, ac, "PulleyRatioType", null, ObligatoryStatus.Optional, dataType: OdsDataType.Enum, enumType: typeof(PulleyRatioType)),
                // relations
                GetRelationAttribute("GearRatios", "GearRatio", null, 0, "Many", ElementName,
                    ElementName, ac),
                GetRelationAttribute("Measurements", "Measurement", "measurement", 0, "Many",
                    "VehiclesUnderTest", ElementName, ac)
                );
        return elementDef;
    }

    /// <summary>
    /// Builds the element with its fixed children first, then appends the custom pulley ratio
    /// groups one after another, so they always come last and in index order 1, 2, 3.
    /// </summary>
    protected override XElement GetXmlForInstance()
    {
        // MimeType becomes "application/x-asam.aounitundertest.vehicle" from the lowercased
        // constants. DriveTrainType and EngineConfiguration are nullable, so the conditional
        // passes null in place of an element when they are unset. TransmissionType and
        // PulleyRatioType are always passed through GetAtfxName. Every double goes through
        // FormatDoubleForXml with 8 as the second argument.
        var nv = NewXElement(ElementName,
                NewXElement("Id", _Id),
                NewXElement("Name", _Name),
                NewXElement("MimeType", "application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
                NewXElement("Make", _Info.Make),
                NewXElement("Model", _Info.Model),
                NewXElement("VIN", _Info.VehicleId),
                NewXElement("Year", _Info.Year.ToString()),
                NewXElement("TransmissionType", AtfxHelper.GetAtfxName(_Info.TransmissionType)),
                _Info.DriveTrainType.HasValue ? 
                    NewXElement("DriveTrainType", AtfxHelper.GetAtfxName(_Info.DriveTrainType.Value)) : 
                    null,
                _Info.EngineConfiguration.HasValue ? 
                    NewXElement("EngineConfiguration", AtfxHelper.GetAtfxName(_Info.EngineConfiguration.Value)) : 
                    null,
                NewXElement("Cylinders", _Info.Cylinders.ToString()),
                NewXElement("RearDiffRatio", FormatDoubleForXml(_Info.RearDiffRatio, 8)),
                NewXElement("FrontTires", _Info.FrontTires),
                NewXElement("RearTires", _Info.RearTires),
                NewXElement("TireCorrectionFactor", FormatDoubleForXml(_Info.TireCorrectionFactor, 8)),
                NewXElement("FinalDriveRatioForGears1To4", FormatDoubleForXml(_Info.FinalDriveRatioForGears1To4, 8)),
                NewXElement("FinalDriveRatioForGears5To6", FormatDoubleForXml(_Info.FinalDriveRatioForGears5To6, 8)),
                NewXElement("TransferRatio", FormatDoubleForXml(_Info.TransferRatio, 8)),
                NewXElement("CrankshaftPulleyRatio", FormatDoubleForXml(_Info.CrankshaftPulleyRatio, 8)),
                NewXElement("WaterPumpPulleyRatio", FormatDoubleForXml(_Info.WaterPumpPulleyRatio, 8)),
                NewXElement("AlternatorPulleyRatio", FormatDoubleForXml(_Info.AlternatorPulleyRatio, 8)),
                NewXElement("PowerSteeringPulleyRatio", FormatDoubleForXml(_Info.PowerSteeringPulleyRatio, 8)),
                NewXElement("AcCompressorPulleyRatio", FormatDoubleForXml(_Info.AcCompressorPulleyRatio, 8)),
                NewXElement("PulleyRatioType", AtfxHelper.GetAtfxName(_Info.PulleyRatioType)),
                NewXElement("GearRatios", GetSpaceDelimitedIdList(GearRatioIds)),
                NewXElement("Measurements", MeasurementId));

        // Each call tests its own group, so ratio 1 can be skipped while ratio 2 is still written.
        AddOptionalPulleyRatio(nv, 1, 
            _Info.CustomPulleyRatio1, _Info.CustomPulleyRatio1Description, _Info.CustomPulleyRatio1ShortDescription);

        AddOptionalPulleyRatio(nv, 2, 
            _Info.CustomPulleyRatio2, _Info.CustomPulleyRatio2Description, _Info.CustomPulleyRatio2ShortDescription);

        AddOptionalPulleyRatio(nv, 3, 
            _Info.CustomPulleyRatio3, _Info.CustomPulleyRatio3Description, _Info.CustomPulleyRatio3ShortDescription);

        return nv;
    }

    /// <summary>
    /// Return true if at least one of ratio value, description and short desc. has a value.
    /// </summary>
    private static bool ShouldInclude(double? ratio, string description, string shortDesc)
    {
        // A ratio of 0 counts the same as null, and whitespace-only text counts as empty: ratio
        // null, description "" and shortDesc "  " give false, while ratio 0 with description "Fan"
        // gives true.
        if ((ratio == null || ratio == 0) && (string.IsNullOrWhiteSpace(description)) && (string.IsNullOrWhiteSpace(shortDesc)))
        {
            return false;
        }

        return true;
    }

    private static void AddOptionalPulleyRatio(XElement xInstance, int index, 
        double? ratio, string description, string shortDesc)
    {
        if (!ShouldInclude(ratio, description, shortDesc))
        {
            return;
        }

        // A group can be included only for its text, so a null ratio is written as 0 through
        // GetValueOrDefault; for example, ratio null with description "Fan" writes
        // CustomPulleyRatio1 as FormatDoubleForXml(0, 8).
        xInstance.Add(NewXElement("CustomPulleyRatio" + index, FormatDoubleForXml(ratio.GetValueOrDefault(), 8)));
        // Null text becomes an empty string, so an included group always writes all three elements
        // together.
        xInstance.Add(NewXElement("CustomPulleyRatio" + index + "Description", description ?? string.Empty));
        xInstance.Add(NewXElement("CustomPulleyRatio" + index + "ShortDesc", shortDesc ?? string.Empty));
    }
}
