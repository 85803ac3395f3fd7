namespace AtfxTools.AtfxElements
{
    using System.Xml.Linq;

    using AtfxTools.RelationsAndAttributes;

    using static AtfxTools.AtfxElements.ElementBase;

    /// <summary>
    /// One instance of the TestEquipment element, holding the ids of the elements it links to and
    /// writing them out as ATFX XML.
    /// </summary>
    internal class TestEquipmentElement : ElementBase
    {
        /// <summary>
        /// The unique name of this element type.
        /// </summary>
        public const string ElementName = "TestEquipment";

        /// <summary>
        /// The element’s base type, essentially defining it as
        /// a subclass of another element.
        /// </summary>
        public const string BaseType = "AoTestEquipment";

        private readonly string name;

        /// <summary>
        /// A unique id for the element instance as per the ODS specification.
        /// This value is incrementally assigned and tracked via the id tracker.
        /// </summary>
        private readonly int id;

        public TestEquipmentElement(string name, IdTracker idTracker)
        {
            // The id comes from a counter kept per element name, so ids are unique only among
            // TestEquipment instances.
            this.id = idTracker.GetNextId(ElementName);
            this.name = name;
        }

        public override int Id => this.id;

        /// <summary>
        /// Written as one space-delimited list of ids in the NvhBoxes tag.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> NvhBoxes { get; set; }

        public int Measurement { get; set; }

        public int Scope { get; set; }

        public int EngineRpm { get; set; }

        /// <summary>
        /// Nullable because the scan tool relation is optional; when it has no value the tag is
        /// left out entirely.
        /// </summary>
        public int? ObdiiScanTool { get; set; }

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
            // The relation names declared here must match the tag names written for each instance,
            // or the instance links will not resolve.
            return NewXElement(
               "application_element",
                NewXElement("name", ElementName),
                NewXElement("basetype", BaseType),
                GetApplicationAttribute(ElementName, dm, ac, "Id", "id"),
                GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
                GetApplicationAttribute(ElementName, dm, ac, "MimeType", "mime_type"),
                GetRelationAttribute("Measurement", "Measurement", "measurement", 1, "1", ElementName, ElementName, ac),
                GetRelationAttribute("Scope", "Scope", "children", 1, "1", ElementName, ElementName, ac),
                GetRelationAttribute("EngineRpm", "EngineRpm", "children", 1, "1", ElementName, ElementName, ac),
                GetRelationAttribute("NvhBoxes", "NvhBox", "children", 1, "Many", ElementName, ElementName, ac),
                GetRelationAttribute("ObdiiScanTool", "ObdiiScanTool", null, 0, "1", ElementName, ElementName, ac));
        }

        /// <summary>
        /// Creates all the necessary XML for an element instance, i.e.
        /// a specific instance of this element type.
        /// </summary>
        /// <returns>An XML element containing all XML relevant for
        /// this element instance.</returns>
        protected override XElement GetXmlForInstance()
        {
            // Measurement, Scope and EngineRpm are plain ints, so an unset link is written as 0
            // rather than omitted.
            XElement instance = NewXElement(
                ElementName,
                NewXElement("Id", this.id),
                NewXElement("Name", this.name),
                NewXElement(
                    "MimeType",
                    $"application/x-asam.{BaseType.ToLowerInvariant()}.{ElementName.ToLowerInvariant()}"),
                NewXElement("Measurement", this.Measurement),
                NewXElement("Scope", this.Scope),
                NewXElement("EngineRpm", this.EngineRpm),
                NewXElement("NvhBoxes", GetSpaceDelimitedIdList(this.NvhBoxes)));
            
            // Only the scan tool is optional here, matching its declared minimum of 0 in the
            // element definition.
            if (this.ObdiiScanTool.HasValue)
            {
                instance.Add(NewXElement("ObdiiScanTool", this.ObdiiScanTool));
            }

            return instance;
        }
    }
}
