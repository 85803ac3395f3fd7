namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     Pin type symbol table
    /// </summary>
    public class PinType
    {
        /// <summary>
        ///     Pin type reference enabling lookup; maximum length: 254
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("EID")]
        public string Eid { get; set; }

        /// <summary>
        ///     ID of the pin type; maximum length: 10
        /// </summary>
        [System.Xml.Serialization.XmlElement("ID")]
        public uint ID { get; set; }

        /// <summary>
        ///     Short name of the pin type; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("SHORT_NAME")]
        public string ShortName { get; set; }
    }
}
