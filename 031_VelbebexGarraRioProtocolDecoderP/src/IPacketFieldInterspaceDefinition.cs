namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Field Reader Settings
    /// <summary>Designate inserted bits between bytes of data that can be ignored (to recognise field endpoints)</summary>
    public interface IPacketFieldInterspaceDefinition
    {
        /// <summary>
        /// The bit type to skip in a given location (0 = low, 1= high, -1 skip all)
        /// </summary>
        short BitType { get; }

        /// <summary>
        /// Number of bits to skip every field
        /// </summary>
        int FixedLength { get;  } 

        /// <summary>
        /// Check if we have a valid characters every N bits in the message
        /// </summary>
        int CheckEveryNumBits { get; } 
    }
    #endregion
}
