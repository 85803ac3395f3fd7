using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Ignored Bits Definition of a Protocol Packet Field
    /// </summary>
    [Serializable]
    public class PacketFieldIgnoreBitsDefinition : IPacketFieldIgnoreBitsDefinition
    {
        #region IPacketFieldValidityDefinition
        /// <summary>
        /// The field is not hidden
        /// </summary>
        public bool HideField { get { return false; } }
        #endregion

        #region IPacketFieldIgnoreBitsDefinition
        /// <summary>
        /// Number of bits that the field should be shifted to ignore |.... | at start or at end, use 0 if nothing is to be shifted
        /// </summary>
        public int AfterEveryBitSet { get; private set; }

        /// <summary>
        /// Bits of the field to be discarded (e.g. high nibble of byte in field has to be discarded but rest needs to be shown)
        /// </summary>
        public List<int> IgnoreBits { get; private set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ignoreBits">Bits of the field to be discarded (e.g. high nibble of byte in field has to be discarded but the rest needs to be shown)</param>
        /// <param name="afterEveryBitSet">Number of bits to shift field to ignore |.... | at start or at end, use 0 if nothing is to be shifted</param>
        public PacketFieldIgnoreBitsDefinition(int afterEveryBitSet, List<int> ignoreBits)
        {
            // Note the argument order: the shift count comes first and the bit list second. This
            // is the reverse of the XML param order. HideField is always false, so the field stays
            // visible with only the listed bits discarded.
            AfterEveryBitSet = afterEveryBitSet;
            // The ignore-bits list is stored by reference and may be null.
            IgnoreBits = ignoreBits;
        }
    }
}
