/*
 * Describes the physical dimension of units in ATFX form. A static definition declares the element
 * with its eight exponent attributes and its link to units, and an instance writer emits one
 * object's exponents and unit ids. The exponents are fixed at construction, while the unit ids are
 * set afterwards, once the units exist. Instance tag names match the definition's attribute names
 * one for one.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// Declares the "PhysicalDimension" element: the exponents of the SI base dimensions (length,
/// mass, time, current, temperature, molar amount, luminous intensity) and of the angle, in that
/// order, that make up a unit. For example acceleration is length 1 and time -2.
/// </summary>
internal class EntryInfo : ElementBase
{
    public const string ElementName = "PhysicalDimension";

    public const string BaseType = "AoPhysicalDimension";

    private readonly string name;

    private readonly int id;

    private readonly int length;

    private readonly int mass;

    private readonly int time;

    private readonly int current;

    private readonly int temperature;

    private readonly int molarAmount;

    private readonly int luminousIntensity;

    private readonly int angle;

    /// <summary>
    /// Exponents come by position after the tracker, in the order the class comment lists, so
    /// swapping two arguments writes a different dimension without any error. Example: force is new
    /// EntryInfo("Force", tracker, 1, 1, -2, 0, 0, 0, 0, 0), that is length 1, mass 1 and time -2.
    /// </summary>
    public EntryInfo(string name, IdTracker idTracker, int length, int mass, int time, int current, int temperature, int molarAmount, int luminousIntensity, int angle)
    {
        // The id is drawn from the tracker under "PhysicalDimension" once, when the object is
        // built.
        this.id = idTracker.GetNextId(ElementName);
        this.name = name;
        this.length = length;
        this.mass = mass;
        this.time = time;
        this.current = current;
        this.temperature = temperature;
        this.molarAmount = molarAmount;
        this.luminousIntensity = luminousIntensity;
        this.angle = angle;
    }

    public override int Id => this.id;

    /// <summary>
    /// Ids of the units that have this dimension, written as one space-delimited list in the
    /// "Units" tag.
    /// </summary>
    public IEnumerable<int> UnitIds { get; set; }

    /// <summary>
    /// Each exponent tag is declared against its base attribute name, so "Length" becomes
    /// length_exp and "Angle" becomes angle_exp. The tag names must match the ones
    /// GetXmlForInstance writes.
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
            GetApplicationAttribute(ElementName, dm, ac, "Length", "length_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "Mass", "mass_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "Time", "time_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "Current", "current_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "Temperature", "temperature_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "MolarAmount", "molar_amount_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "LuminousIntensity", "luminous_intensity_exp"),
            GetApplicationAttribute(ElementName, dm, ac, "Angle", "angle_exp"),
            GetRelationAttribute("Units", "Unit", "units", 1, "Many", "PhysicalDimension", ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        // The MIME type reads "application/x-asam.aophysicaldimension.physicaldimension". The
        // exponent tags follow the constructor's parameter order, ending with Angle.
        return NewXElement(
            ElementName,
            NewXElement("Id", this.id),
            NewXElement("Name", this.name),
            NewXElement("MimeType", $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
            NewXElement("Length", this.length),
            NewXElement("Mass", this.mass),
            NewXElement("Time", this.time),
            NewXElement("Current", this.current),
            NewXElement("Temperature", this.temperature),
            NewXElement("MolarAmount", this.molarAmount),
            NewXElement("LuminousIntensity", this.luminousIntensity),
            NewXElement("Angle", this.angle),
            NewXElement("Units", GetSpaceDelimitedIdList(this.UnitIds)));
    }
}
