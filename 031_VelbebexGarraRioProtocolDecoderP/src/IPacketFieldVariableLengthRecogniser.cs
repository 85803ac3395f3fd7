namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Field Reader Settings
    /// <summary>
    /// Data structure for a variable length field recogniser definition
    /// </summary>
    public interface IPacketFieldVariableLengthRecogniser
    {
        /// <summary>
        /// Field start pattern
        /// </summary>
        string FieldStartPattern { get; }

        /// <summary>
        /// Field end pattern
        /// </summary>
        string FieldEndPattern { get; }
    }
    #endregion
}
