namespace Velbebex.Automotive.Iso22900.Files.CableDescriptionFile
{
    /// <summary>
    ///     Defines a cable ID used to identify the physical cable. The API Provider returns this value in the
    ///     CableId output of the <see cref="ApiControlCode.GetCable" /> IOCTL call.
    /// </summary>
    public class CableIdentification
    {
        /// <summary>
        ///     An ID defined by the cable supplier to identify the physical cable and match to the correct mapping.
        /// </summary>
        [System.Xml.Serialization.XmlElement("CABLE_ID")]
        public uint CableId { get; set; }
    }
}
