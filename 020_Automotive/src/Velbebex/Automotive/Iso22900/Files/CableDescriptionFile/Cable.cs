namespace Velbebex.Automotive.Iso22900.Files.CableDescriptionFile
{
    /// <summary>
    ///     The Cable can communication with the module via USB, Bluetooth or WiFi. Next it uses the Cable to connect to
    ///     the vehicle.
    /// </summary>
    public class Cable
    {
        /// <summary>
        ///     A numerical value indicating the cable <see cref="Mapping" />.
        ///     Ids need to be unique (system wide) and cannot be reused for another mapping
        /// </summary>
        [System.Xml.Serialization.XmlElement("ID")]
        public uint Id { get; set; }

        /// <summary>
        ///     Short name of mapping; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("SHORT_NAME")]
        public string ShortName { get; set; }

        /// <summary>
        ///     Provides more information about this cable; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("DESCRIPTION")]
        public string Description { get; set; }

        /// <summary>
        ///     Defines Ids used as discriminant to identify the <see cref="Cable" />.
        /// </summary>
        [System.Xml.Serialization.XmlElement("CABLE_IDENTIFICATION")]
        public CableIdentification[] CableIdentifications { get; set; }

        /// <summary>
        ///     List of <see cref="Mapping" />s any module has to support in order to implement the commands.
        /// </summary>
        [System.Xml.Serialization.XmlElement("MAPPING")]
        public Mapping[] Mappings { get; set; }
    }
}
