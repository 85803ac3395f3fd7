namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     Defines a resource that may be available on a module.
    /// </summary>
    public class Resource : IReferenceItem
    {
        /// <summary>
        ///     Reference ID which is used by corresponding <see cref="Protocol" />.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("EID")]
        public string Eid { get; set; }

        /// <summary>
        ///     ID of the resource; maximum length: 10.
        /// </summary>
        [System.Xml.Serialization.XmlElement("ID")]
        public uint Id { get; set; }

        /// <summary>
        ///     Shortname of the resource; maximum value: 254
        /// </summary>
        [System.Xml.Serialization.XmlElement("SHORT_NAME")]
        public string ShortName { get; set; }

        /// <summary>
        ///     Description of the resource; maximum value: 254.
        /// </summary>
        [System.Xml.Serialization.XmlElement("DESCRIPTION")]
        public string Description { get; set; }

        /// <summary>
        ///     Used to define the pins that map to physical hardware on the module.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PIN_ON_MODULE")]
        public PinOnModule[] PinsOnModule { get; set; }

        /// <summary>
        ///     the bustype if this resource is a bus.
        /// </summary>
        [System.Xml.Serialization.XmlElement("BUSTYPE")]
        public Reference BusType { get; set; }

        /// <summary>
        ///     the protocol this resource also defines.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PROTOCOL")]
        public Reference Protocol { get; set; }
    }
}
