namespace Velbebex.Automotive.Iso22900.Files.CableDescriptionFile
{
    /// <summary>
    ///     Describes a cable by defining the pin mapping to the vehicle.
    ///     Multiple cables can be defined in one file.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("MVCI_CABLE_DESCRIPTION")]
    public class CableDescriptionFile
    {
        /// <summary>
        ///     File version; expected value: 1.0.0
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("FILE_VERSION")]
        public string FileVersion { get; set; }

        /// <summary>
        ///     Version of ISO 22900-2 standard to which this file adheres; expected value: 2.2
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("MVCI_PART2_STANDARD_VERSION")]
        public string MvciStandardVersionPart2 { get; set; }

        /// <summary>
        ///     Free-form text providing a description of the vehicle connector; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("DESCRIPTION")]
        public string Description { get; set; }

        /// <summary>
        ///     Free-form text describing the company whose logo is displayed for this cable in the client D-PDU API; maximum
        ///     length: 128, minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("SUPPLIER_NAME")]
        public string SupplierName { get; set; }

        /// <summary>
        ///     Describes the physical connector to connect to the vehicle.<br />
        ///     <code>
        ///       <DLCTYPE EID="CABLE_OBD_J1962">
        ///         <ID>1</ID>
        ///         <SHORT_NAME>MVCI_CABLE_OBD_J1962</SHORT_NAME>
        ///         <DESCRIPTION>MVCI 16-pin 1962 DLC</DESCRIPTION>
        ///       </DLCTYPE>
        ///     </code>
        /// </summary>
        [System.Xml.Serialization.XmlElement("DLCTYPE")]
        public DlcType[] DlcTypes { get; set; }

        /// <summary>
        ///     Defines the actual cables.
        /// </summary>
        [System.Xml.Serialization.XmlElement("CABLE")]
        public Cable[] Cables { get; set; }
    }
}
