/*
 * Describes the LocalColumn application element, which links one channel's values to a submatrix
 * and a measurement quantity. Serialization has a side effect: for non-time data,
 * GetXmlForInstance writes the component's bytes to the shared FileStream and records where they
 * start in the Values component. The XML and the binary file are therefore produced together and
 * in the same order. Time data is stored implicitly instead, with no bytes written and
 * GenerationParameters taking the place of RawDatatype.
 */
using System;
using System.Collections.Generic;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using System.Xml.Linq;
using System.IO;

#pragma warning disable 1591

#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

internal class LocalColumnElement : ElementBase
{
    public const string ElementName = "LocalColumn";

    public const string BaseType = "AoLocalColumn";

    readonly IComponentData m_componentData;

    readonly FileStream m_fileStream;

    readonly IndependentFlag m_independentFlag;

    readonly AxisType m_axisType;

    readonly int m_id;

    public LocalColumnElement(IComponentData componentData, FileStream fileStream, IdTracker idTracker,
        IndependentFlag independentFlag, AxisType axisType)
    {
        m_componentData = componentData;
        m_fileStream = fileStream;
        m_independentFlag = independentFlag;
        m_axisType = axisType;
        // The id is requested last, under the "LocalColumn" key.
        m_id = idTracker.GetNextId(ElementName); ;
    }

    public override int Id => m_id;

    /// <summary>
    /// MeasurementQuantityId and SubMatrixIds must be assigned before serialization, because they
    /// become the MeasurementQuantity and SubMatrix relation values. An unset id writes 0.
    /// </summary>
    public int MeasurementQuantityId { get; set; }

    public IEnumerable<int> SubMatrixIds { get; set; }

    public int DataItemCount => m_componentData.DataItemCount;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement("application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "IndependentFlag", "independent"),
            GetApplicationAttribute(ElementName, dm, ac, "SequenceRepresentation", "sequence_representation"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetApplicationAttribute(ElementName, dm, ac, "Values", "values"),
            GetApplicationAttribute(ElementName, dm, ac, "Flags", "flags"),
            GetApplicationAttribute(ElementName, dm, ac, "GenerationParameters", "generation_parameters"),
            GetApplicationAttribute(ElementName, dm, ac, "RawDatatype", "raw_datatype"),
            GetApplicationAttribute(ElementName, dm, ac, "GlobalFlag", "global_flag"),
            GetApplicationAttribute(ElementName, dm, ac, "axistype", null, null, null, OdsDataType.Enum, typeof(AxisType)),
            GetRelationAttribute("SubMatrix", "SubMatrix", "submatrix", 1, "1", "LocalColumns", ElementName, ac),
            GetRelationAttribute("MeasurementQuantity", "MeasurementQuantity", "measurement_quantity", 1, "1", ElementName, ElementName, ac)
            );
    }

    protected override XElement GetXmlForInstance()
    {
        // The length is read before writing, so inioffset holds the file length at the start of
        // this column's data. Each call writes the data again and records a new offset, so calling
        // this twice stores the values twice at two offsets.
        long componentOffset = m_fileStream.Length;
        // Time data is treated as implicit: nothing goes to the file, and the sequence
        // representation becomes implicit_linear.
        bool implicitComponent = m_componentData.IsTimeData;
        if (!implicitComponent)
        {
            m_componentData.WriteToStream(m_fileStream);
        }

        XElement localColumnElement = NewXElement(ElementName,
                                        NewXElement("SequenceRepresentation", implicitComponent ? "implicit_linear" : "explicit"));

        if (!implicitComponent)
        {
            // The component describes a plain layout: length is DataItemCount, blocksize is
            // BytesPerValue, and each block holds one value at offset 0. For example, a column of
            // 100 four-byte values spans 400 bytes from inioffset.
            localColumnElement.Add(NewXElement("Values",
                            NewXElement("component",
                            NewXElement("identifier", "component_1"),
                            NewXElement("datatype", AtfxTypeConversion.ConvertTypeSpecDataTypeToString(m_componentData.TypeSpecDataType)),
                            NewXElement("length", DataItemCount),
                            NewXElement("inioffset", componentOffset),
                            NewXElement("blocksize", m_componentData.BytesPerValue),
                            NewXElement("valperblock", "1"),
                            NewXElement("valoffsets", "0")
                            )));
        }

        // GlobalFlag is 1|2|4|8 = 15. IndependentFlag writes "1" only for
        // IndependentFlag.Independent and "0" for any other value.
        localColumnElement.Add(
                            NewXElement("Id", m_id),
                            NewXElement("Name", m_componentData.Name),
                            implicitComponent
                                ? NewXElement("GenerationParameters", m_componentData.TimeString)
                                : NewXElement("RawDatatype", AtfxTypeConversion.ConvertOdsDataTypeToString(m_componentData.OdsDataType)),
                            NewXElement("SubMatrix", GetSpaceDelimitedIdList(SubMatrixIds)),
                            NewXElement("GlobalFlag", 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3),
                            NewXElement("axistype", AtfxHelper.GetAtfxName(m_axisType)),
                            NewXElement("MeasurementQuantity", MeasurementQuantityId),
                            NewXElement("IndependentFlag", m_independentFlag == IndependentFlag.Independent ? "1" : "0")
                        );

        return localColumnElement;
    }
}

#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

#pragma warning restore 1591
