namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Field Reader Settings
    /// <summary>
    /// Designate bits to be trimmed at the start or end of a field
    /// </summary>
    public interface IPacketFieldTrimDefinition : IPacketFieldValidityDefinition
    {
        /// <summary>
        /// Start = true (trim beginning) / end(trim end) of field?
        /// </summary>
        bool TrimAtStart { get; }

        /// <summary>
        /// Length of bits to be trimmed at start or end of a given field
        /// </summary>
        int NumBits { get; }
    }
    #endregion
}
