using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Field Reader Settings
    /// <summary>Protocol Packet Field Definition that indicates the end of the field (and that the pattern is included in the field value or not)</summary>
    public interface IPacketFieldEndDefinition
    {
        /// <summary>
        /// List of patterns of bytes of a stop pattern that determine the end of a field
        /// </summary>
        List<string> Patterns { get;}

        /// <summary>
        /// Maximum field length for the field given the end condition
        /// </summary>
        int MaxFixedLength { get; }

        /// <summary>
        /// Whether the patterns are included as part of the value of the field
        /// </summary>
        bool IncludePatternInField { get;}
    }
    #endregion
}
