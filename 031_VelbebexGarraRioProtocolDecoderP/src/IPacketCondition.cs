using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Conditions

    /// <summary>
    /// The Protocol Packet Condition settings
    /// </summary>
    public interface IPacketCondition
    {
        /// <summary>
        /// The value type of the condition
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// The  value of the condition
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Setting group to show these additional settings in or empty
        /// </summary>
        string ShowInAdvancedSettings { get; }
    }

    /// <summary>
    /// Data structure for Packet Signal Edge Condition
    /// </summary>
    public enum SignalEdge : byte
    {
        /// <summary> clock must contain this edge type </summary>
        RisingOrFalling = 0,
        /// <summary> clock must contain this edge type </summary>
        Rising = 1,
        /// <summary> clock must contain this edge type </summary>
        Falling = 2,
        // Other spellings the decoder plug-ins use.
        RisingEdge = Rising, Descending = Falling
    }

    /// <summary>
    /// Data structure for Packet Signal Level Condition
    /// </summary>
    public enum SignalLevel : byte
    {
        /// <summary> signal is high or low </summary>
        HighOrLow = 0,
        /// <summary> signal is high </summary>
        High = 1,
        /// <summary> signal is low </summary>
        Low = 2,
        // Other spelling a decoder plug-in uses.
        LevelLow = Low
    }
    #endregion
}
