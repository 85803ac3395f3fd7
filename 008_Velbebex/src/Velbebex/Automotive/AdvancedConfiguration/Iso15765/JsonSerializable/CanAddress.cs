namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{

    /// <summary>
    /// Represents a CAN address.
    /// </summary>
    public class CanAddress
    {
        /// <summary>
        /// The parameterless constructor is what file deserialization and the copy helpers use.
        /// </summary>
        public CanAddress() { }

        /// <summary>
        /// The CAN ID size (either "11-bit" or "29-bit").
        /// </summary>
        /// <remarks>Defaults to "11-bit"</remarks>
        public string IdSize { get; set; } = CanIdSizeExtensions.ElevenBitLabel;

        /// <summary>
        /// The CAN address.
        /// </summary>
        public string Address { get; set; }
    }
}
