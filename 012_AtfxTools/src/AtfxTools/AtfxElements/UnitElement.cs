namespace AtfxTools.AtfxElements
{
    using System.Linq;
    using System.Xml.Linq;

    using AtfxTools.RelationsAndAttributes;

    using static AtfxTools.AtfxElements.ElementBase;

    /// <summary>
    /// One instance of the Unit element, holding a factor, an offset and the ids of the elements
    /// that use this unit.
    /// </summary>
    internal class UnitElement : ElementBase
    {
        /// <summary>
        /// The unique name of this element type.
        /// </summary>
        public const string ElementName = "Unit";

        /// <summary>
        /// The element’s base type, essentially defining it as
        /// a subclass of another element.
        /// </summary>
        public const string BaseType = "AoUnit";

        private readonly string name;

        /// <summary>
        /// Factor and offset are written as given, with no range check, so a factor of zero is
        /// passed through unchanged.
        /// </summary>
        private readonly double factor;

        private readonly double offset;

        /// <summary>
        /// A unique id for the element instance as per the ODS specification.
        /// This value is incrementally assigned and tracked via the id tracker.
        /// </summary>
        private readonly int id;

        /// <summary>
        /// Held only so callers can read it back through Description; it is not written into the
        /// instance XML.
        /// </summary>
        private readonly UnitsDescription unitsDescription;

        public UnitElement(string name, double factor, double offset, UnitsDescription unitsDescription, IdTracker idTracker)
        {
            // The id is drawn from the counter for the Unit name, separate from the counters of
            // other element types.
            this.unitsDescription = unitsDescription;
            this.id = idTracker.GetNextId(ElementName);
            this.name = name;
            this.factor = factor;
            this.offset = offset;
        }

        public UnitsDescription Description => this.unitsDescription;

        /// <summary>
        /// Written under the singular tag MeasurementQuantity, matching the relation name declared
        /// in the definition, not this property's name.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> MeasurementQuantities { get; set; }

        public System.Collections.Generic.IEnumerable<int> ObdiiPids { get; set; }

        public System.Collections.Generic.IEnumerable<int> Channels { get; set; }

        public System.Collections.Generic.IEnumerable<int> Parameters { get; set; }

        public int PhysicalDimension { get; set; }

        public override int Id => this.id;

        /// <summary>
        /// Creates all the necessary XML for an element definition, i.e.
        /// the definition of an element type. This does not include
        /// actual element instances.
        /// </summary>
        /// <param name="dm">An instance of the application attribute definition
        /// manager for use when creating <code>application_attribute</code>
        /// tags in the ATFX file.
        /// </param>
        /// <param name="ac">An instance of an Application Relation Checker
        /// from which to retrieve any required relation and attribute
        /// data.
        /// </param>
        /// <returns>An <code>application_element</code> tag containing a
        /// definition of this element type as per the ODS specification.</returns>
        public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
        {
            // Each relation here is paired with an instance tag of the same name; the lists
            // declared with a minimum of 0 are the ones left out of instances when empty.
            return NewXElement(
               "application_element",
                NewXElement("name", ElementName),
                NewXElement("basetype", BaseType),
                GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
                GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
                GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
                GetApplicationAttribute(ElementName, dm, ac, "Factor", "factor"),
                GetApplicationAttribute(ElementName, dm, ac, "Offset", "offset"),
                GetRelationAttribute("Channels", "Channel", null, 0, "Many", ElementName, ElementName, ac),
                GetRelationAttribute("ObdiiPids", "ObdiiPid", null, 0, "Many", ElementName, ElementName, ac),
                GetRelationAttribute("MeasurementQuantity", "MeasurementQuantity", "measurement_quantities", 1, "Many", ElementName, ElementName, ac),
                GetRelationAttribute("PhysicalDimension", "PhysicalDimension", "phys_dimension", 1, "1", "Units", ElementName, ac),
                GetRelationAttribute("Parameters", "Parameter", "parameters", 0, "Many", ElementName, ElementName, ac));
        }

        /// <summary>
        /// Creates all the necessary XML for an element instance, i.e.
        /// a specific instance of this element type.
        /// </summary>
        /// <returns>An XML element containing all XML relevant for
        /// this element instance.</returns>
        protected override XElement GetXmlForInstance()
        {
            var element = NewXElement(
                ElementName,
                NewXElement("Id", this.Id),
                NewXElement("Name", this.name),
                NewXElement(
                    "MimeType",
                    $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
                NewXElement("Factor", this.factor),
                NewXElement("Offset", this.offset));

            // Channels, ObdiiPids and Parameters are optional, so the tag is written only when the
            // list is non-null and has at least one id.
            if (this.ObdiiPids != null && this.ObdiiPids.Any())
            {
                element.Add(NewXElement("ObdiiPids", GetSpaceDelimitedIdList(this.ObdiiPids)));
            }

            if (this.Channels != null && this.Channels.Any())
            {
                element.Add(NewXElement("Channels", GetSpaceDelimitedIdList(this.Channels)));
            }

            // Written even when there are no quantities, since the relation is declared with a
            // minimum of 1; the list is not checked for null here.
            element.Add(NewXElement("MeasurementQuantity", GetSpaceDelimitedIdList(this.MeasurementQuantities)));
            // An unset physical dimension is written as 0.
            element.Add(NewXElement("PhysicalDimension", this.PhysicalDimension));
            if (this.Parameters != null && this.Parameters.Any())
            {
                element.Add(NewXElement("Parameters", GetSpaceDelimitedIdList(this.Parameters)));
            }

            return element;
        }
    }
}
