namespace Velbebex.Automotive.Iso22900.Files.CableDescriptionFile
{
    /// <summary>
    ///     <Para>
    ///         Describes the physical connector to connect to the vehicle. The EID attribute provides a reference to
    ///         this object symbol table definition.
    ///     </Para>
    ///     <PARA>For more information see ISO 22900-1 standard DLC EID Naming Conventions.</PARA>
    /// </summary>
    public class DlcType
    {
        /// <summary>
        ///     Provides a reference by which a cable mapping will refer to this object: "CABLE_OBD_J1962".
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("EID")]
        public string Eid { get; set; }

        /// <summary>
        ///     ID of the physical cable connector; maximum length: 10.
        /// </summary>
        [System.Xml.Serialization.XmlElement("ID")]
        public uint Id { get; set; }

        /// <summary>
        ///     Short name of the physical cable connector; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("SHORT_NAME")]
        public string ShortName { get; set; }

        /// <summary>
        ///     Provides more information about the physical cable connector; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("DESCRIPTION")]
        public string Description { get; set; }
    }
}
