using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Field Reader Settings
    /// <summary>
    /// Designate bits of a field to be ignored
    /// </summary>
    public interface IPacketFieldIgnoreBitsDefinition : IPacketFieldValidityDefinition
    {
        /// <summary>
        /// Number of bits that the field should be shifted to ignore |.... | at start or at end, use 0 if nothing is to be shifted
        /// </summary>
        int AfterEveryBitSet { get; }

        /// <summary>
        /// Bits of the field to be discarded (e.g. high nibble of byte in field has to be discarded but rest needs to be shown)
        /// </summary>
        List<int> IgnoreBits { get; }
    }

    /// <summary>
    /// Data structure for a validity definition
    /// </summary>
    public interface IPacketFieldValidityDefinition
    {
        /// <summary>
        ///  Not to be shown if true
        /// </summary>
        bool HideField { get; }
    }
    #endregion
}
