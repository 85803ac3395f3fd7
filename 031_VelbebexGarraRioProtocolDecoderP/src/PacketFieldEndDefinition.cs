using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// The Protocol Packet End Condition settings
    /// </summary>
    [Serializable]
    public class PacketFieldEndDefinition : IPacketFieldEndDefinition
    {
        #region IPacketFieldEndDefinition
        /// <summary>
        /// List of patterns of bytes of a stop pattern that determine the end of a field
        /// </summary>
        public List<string> Patterns { get; private set; }

        /// <summary>
        /// Maximum field length for the field given the end condition
        /// </summary>
        public int MaxFixedLength { get; private set; }

        /// <summary>
        /// Whether the patterns are included as part of the value of the field
        /// </summary>
        public bool IncludePatternInField { get; private set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patterns">List of patterns of bytes of a stop pattern</param>
        /// <param name="maxFixedLength">Maximum length of a fixed field</param>
        /// <param name="includePatternInField">Whether the patterns are included as part of the value of the field</param>
        public PacketFieldEndDefinition(List<string> patterns, int maxFixedLength, bool includePatternInField)
        {
            // The pattern list is stored by reference, not copied. Changes the caller makes to the
            // list afterwards are seen through Patterns. A null list is kept as null.
            Patterns = patterns;
            // The maximum length bounds how far the field may extend when none of the patterns is
            // found.
            MaxFixedLength = maxFixedLength;
            // This flag decides whether the matched stop pattern bits count toward the field value
            // or are left out of it.
            IncludePatternInField = includePatternInField;
        }
    }
}
