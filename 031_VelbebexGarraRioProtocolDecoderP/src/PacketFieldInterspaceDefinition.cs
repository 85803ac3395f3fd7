using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Interspace Definition of a Protocol Packet Field
    /// </summary>
    [Serializable]
    public class PacketFieldInterspaceDefinition : IPacketFieldInterspaceDefinition
    {
        #region IPacketFieldInterspaceDefinition
        /// <summary>
        /// The bit type to skip in a given location (0 = low, 1= high, -1 skip all)
        /// </summary>
        public short BitType { get; private set; }

        /// <summary>
        /// Number of bits to skip every field
        /// </summary>
        public int FixedLength { get; private set; }

        /// <summary>
        /// Check if we have a valid characters every N bits in the message
        /// </summary>
        public int CheckEveryNumBits { get; private set; }
        #endregion

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="bitType">The bit type to skip in a given location (0 = low, 1= high, -1 skip all)</param>
        /// <param name="fixedLength">Number of bits to skip every field</param>
        /// <param name="checkEveryNumBits">Check if we have a valid characters every N bits in the message</param>
        public PacketFieldInterspaceDefinition(short bitType, int fixedLength, int checkEveryNumBits)
        {
            // BitType uses 0 for low, 1 for high and -1 to skip whatever the bit is. Other values
            // are stored without being rejected.
            BitType = bitType;
            FixedLength = fixedLength;
            // FixedLength sets how many bits are skipped, and CheckEveryNumBits sets the spacing
            // at which they are checked. For example, values of 1 and 8 skip one bit after every 8
            // data bits.
            CheckEveryNumBits = checkEveryNumBits;
        }
    }
}
