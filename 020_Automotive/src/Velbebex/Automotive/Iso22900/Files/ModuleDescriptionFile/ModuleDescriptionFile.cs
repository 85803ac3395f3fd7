namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     A collection of ISO 22900-2 structures that describe the capabilities of an MVCI protocol module and the IOCTLs
    ///     that may be used to configure it.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("MVCI_MODULE_DESCRIPTION")]
    public class ModuleDescriptionFile
    {
        /// <summary>
        ///     File version; expected value: 1.0.0
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("FILE_VERSION")]
        public string FileVersion { get; set; }

        /// <summary>
        ///     Version of the ISO 22900-2 standard to which this file adheres; expected value: 2.2
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("MVCI_PART2_STANDARD_VERSION")]
        public string MvciStandardVersionPart2 { get; set; }

        /// <summary>
        ///     Free-form text providing description of the Module; maximum length: 254.
        /// </summary>
        [System.Xml.Serialization.XmlElement("DESCRIPTION")]
        public string Description { get; set; }

        /// <summary>
        ///     Free-form text identifying the company whose logo is displayed for this module in the D-PDU API client; maximum
        ///     length: 128.
        /// </summary>
        [System.Xml.Serialization.XmlElement("SUPPLIER_NAME")]
        public string SupplierName { get; set; }

        /// <summary>
        ///     Collection of <see cref="PinType" /> types symboltable
        /// </summary>
        [System.Xml.Serialization.XmlElement("PINTYPE")]
        public PinType[] PinTypes { get; set; }

        /// <summary>
        ///     List of available <see cref="ModuleType" />.
        /// </summary>
        [System.Xml.Serialization.XmlElement("MODULETYPE")]
        public ModuleType[] ModuleTypes { get; set; }

        /// <summary>
        ///     List of available module <see cref="Resource" />s.
        /// </summary>
        [System.Xml.Serialization.XmlElement("RESOURCE")]
        public Resource[] Resources { get; set; }

        /// <summary>
        ///     List of available communication <see cref="Protocol" />s.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PROTOCOL")]
        public Protocol[] Protocols { get; set; }

        /// <summary>
        ///     Collection of available <see cref="BusType" /> types.
        /// </summary>
        [System.Xml.Serialization.XmlElement("BUSTYPE")]
        public BusType[] BusTypes { get; set; }

        /// <summary>
        ///     Collection of available <see cref="IoControl" />s.
        /// </summary>
        [System.Xml.Serialization.XmlElement("IO_CTRL")]
        public IoControl[] IoControls { get; set; }

        /// <summary>
        ///     Collection of known <see cref="ComParam" />s.
        /// </summary>
        [System.Xml.Serialization.XmlElement("COMPARAM")]
        public ComParam[] CommunicationParameters { get; set; }

        /// <summary>
        ///     Collection of module <see cref="ErrorCode" />s.
        /// </summary>
        [System.Xml.Serialization.XmlElement("ERROR_CODE")]
        public ErrorCode[] ErrorCodes { get; set; }
    }
}
