using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Reference Channel
    /// </summary>
    [Serializable]
    public class ProtocolReferenceChannelDefinition : IProtocolReferenceChannelDefinition
    {
        /// <summary>
        /// Whether if the reference channel is a clock
        /// </summary>
        public bool IsClock { get; private set; }

        /// <summary>
        /// The zero indexed channel in this implementation
        /// </summary>
        public int ReferenceChannelIndex { get; private set; }

        /// <summary>Create protocol reference channel definition with an index</summary>
        /// <param name="clockChannelIndex">The index of the reference channel</param>
        /// <param name="isClock">Whether the reference channel is a clock</param>
        public ProtocolReferenceChannelDefinition(int clockChannelIndex, bool isClock)
        {
            // The parameter is named for a clock but is stored as the general reference channel
            // index, whether or not isClock is true.
            ReferenceChannelIndex = clockChannelIndex;
            IsClock = isClock;
        }

        /// <summary>Create protocol reference channel definition without an index</summary>
        /// <param name="isClock">Whether the reference channel is a clock</param>
        public ProtocolReferenceChannelDefinition(bool isClock)
        {
            // Without an index the reference channel defaults to index 0. That can be the same
            // index as a data channel in ChannelDetails.
            ReferenceChannelIndex = 0;
            IsClock = isClock;
        }
    }
}
