namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     Defines a communication protocol; ref: The PROTOCOL_ID of the communication resource matches this
    ///     <see cref="Id" /> as defined in the definition of the corresponding ComLogicalLink for this protocol in the
    ///     standard.
    /// </summary>
    public class Protocol
    {
        /// <summary>
        ///     Protocol reference enabling lookup
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("EID")]
        public string Eid { get; set; }

        /// <summary>
        ///     ID of the protocol; maximum length: 10
        /// </summary>
        [System.Xml.Serialization.XmlElement("ID")]
        public uint Id { get; set; }

        /// <summary>
        ///     Short name of the protocol; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("SHORT_NAME")]
        public string ShortName { get; set; }

        /// <summary>
        ///     The temporary and individual ComParams that are editable.
        /// </summary>
        [System.Xml.Serialization.XmlElement("COMPARAM_REF")]
        public ComParamReference[] ComParamReferences { get; set; }
    }
}
