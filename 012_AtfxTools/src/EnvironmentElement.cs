/*
 * Describes the Environment application element of an ATFX file in two forms. GetElementDefinition
 * builds the static application_element declaration with its base type and attribute mappings.
 * GetXmlForInstance serializes one instance. The constructor captures every value the instance
 * output needs, so the instance XML depends only on those fields and the id. The id is taken from
 * the shared IdTracker once, at construction, keyed by the element name.
 */
using System;
using AtfxTools;
using AtfxTools.AtfxElements;
using System.Xml.Linq;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.AtfxEnums;

#pragma warning disable 1591

#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

internal class EnvironmentElement : ElementBase
{
    public EnvironmentElement(string name, string description, DateTime? dateCreated, string timeZone, IdTracker idTracker)
    {
        this.m_name = name;
        this.m_description = description;
        this.m_dateCreated = dateCreated;
        this.m_timeZone = timeZone;
        // Requesting the id here, under the "Environment" key, fixes it once the object exists.
        // Every later serialization reuses it through Id.
        this.m_id = idTracker.GetNextId(ElementName);
    }

    public override int Id => m_id;

    private readonly int m_id;

    private readonly string m_name;

    private readonly string m_description;

    private readonly DateTime? m_dateCreated;

    private readonly string m_timeZone;

    public int Position { get; set; }

    public const bool IsEnabledByDefault = false;

    public const string ElementName = "Environment";

    public const string BaseType = "AoEnvironment";

    /// <summary>
    /// The definition declares more attributes than an instance writes: MaxTestLevel,
    /// ApplicationModelType and MeaningOfAliases appear here, but GetXmlForInstance never emits
    /// them.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement("application_element",
            NewXElement("name", ElementName),
            NewXElement("basetype", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
            GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
            GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
            GetApplicationAttribute(ElementName, dm, ac, "Description", "description"),
            GetApplicationAttribute(ElementName, dm, ac, "DateCreated", "version_date"),
            GetApplicationAttribute(ElementName, dm, ac, "MaxTestLevel", "max_test_level"),
            GetApplicationAttribute(ElementName, dm, ac, "BaseModelVersion", "base_model_version"),
            GetApplicationAttribute(ElementName, dm, ac, "ApplicationModelType", "application_model_type"),
            GetApplicationAttribute(ElementName, dm, ac, "ApplicationModelVersion", "application_model_version"),
            GetApplicationAttribute(ElementName, dm, ac, "TimeZone", "timezone"),
            GetApplicationAttribute(ElementName, dm, ac, "MeaningOfAliases", "meaning_of_aliases")
            );
    }

    /// <summary>
    /// Description, DateCreated and TimeZone are written only when not null, so an instance with none
    /// of them carries just the five fixed fields.
    /// </summary>
    protected override XElement GetXmlForInstance()
    {
        // MimeType is built from the lowercased constants, giving
        // "application/x-asam.aoenvironment.environment". BaseModelVersion and
        // ApplicationModelVersion are fixed literals rather than constructor inputs.
        var envElement = NewXElement(ElementName,
                        NewXElement("Id", Id.ToString()),
                        NewXElement("Name", m_name),
                        NewXElement("MimeType", "application/x-asam." + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
                        NewXElement("BaseModelVersion", "asam32"),
                        NewXElement("ApplicationModelVersion", "1.0")
                        );
        if (m_description != null)
        {
            envElement.Add(NewXElement("Description", m_description));
        }
        if (m_dateCreated != null)
        {
            // The cast cannot fail because the null check above has passed. The DateTime goes
            // through ConvertDateTimeToTDate rather than its own ToString.
            envElement.Add(NewXElement("DateCreated", AtfxTypeConversion.ConvertDateTimeToTDate((DateTime)m_dateCreated)));
        }
        if (m_timeZone != null)
        {
            envElement.Add(NewXElement("TimeZone", m_timeZone));
        }
        return envElement;
    }
}

#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

#pragma warning restore 1591
