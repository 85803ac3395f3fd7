namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// A decoded field
    /// </summary>
    public interface IProtocolDecodedField
    {
        /// <summary>
        /// The raw binary value of the field as a string (e.g. 0 1 1 0 1)
        /// </summary>
        string Raw { get; }

        /// <summary>
        /// The current decoded form of the data
        /// </summary>
        string Changed { get; set; }

        /// <summary>
        /// Whether the data is valid
        /// </summary>
        bool CanAccess { get; }
    }
}
