namespace Velbebex.Automotive.Iso22900.Files.CableDescriptionFile
{
    /// <summary>
    ///     Defines the mapping between a module pin and vehicle connector pin.
    /// </summary>
    public class Mapping
    {
        /// <summary>
        ///     The physical pin on the vehicle connector to which this PIN_ON_MODULE is mapped.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PIN_ON_DLC")]
        public int PinOnDlc { get; set; }

        /// <summary>
        ///     A numerical value indicating the physical pin on the module for this pin mapping.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PIN_ON_MODULE")]
        public int PinOnModule { get; set; }
    }
}
