using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Trim Definition of a Protocol Packet Field
    /// </summary>
    [Serializable]
    public class PacketFieldTrimDefinition : IPacketFieldTrimDefinition
    {
        #region IPacketFieldValidityDefinition
        /// <summary>
        /// The field is hidden
        /// </summary>
        public bool HideField { get { return true; } }
        #endregion

        #region IPacketFieldTrimDefinition
        /// <summary>
        /// Start = true (trim beginning) / end(trim end) of field?
        /// </summary>
        public bool TrimAtStart { get; private set; }

        /// <summary>
        /// Length of bits to be trimmed at start or end of a given field
        /// </summary>
        public int NumBits { get; private set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trimBitsAtStart">Trim bits at start (or end) of a given field</param>
        /// <param name="ignoreBits"> Length of bits to be trimmed</param>
        public PacketFieldTrimDefinition(int ignoreBits, bool trimBitsAtStart)
        {
            // The arguments are the bit count first and the start flag second. HideField is always
            // true for trims.
            TrimAtStart = trimBitsAtStart;
            // A count of 0 trims nothing.
            NumBits = ignoreBits;
        }

    }
}
