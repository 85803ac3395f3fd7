using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Channel
    /// </summary>
    [Serializable]
    public class ProtocolChannelDefinition : IProtocolChannelDefinition
    {
        /// <summary>Protocol channel: name of the channel as per channel settings</summary>
        public string DisplayName { get; private set; }
        /// <summary>Protocol channel: whether the channel is optional (e.g. two data lines for 2-wire interface, enable line optional etc.)</summary>
        public bool IsOptional { get; private set; }
        /// <summary>Protocol channel: low to high threshold</summary>
        public float Threshold1 { get; private set; }
        /// <summary>Protocol channel: high to low threshold</summary>
        public float Threshold2 { get; private set; }

        /// <summary>Create Protocol Channel Definition</summary>
        /// <param name="displayName">The name of the channel</param>
        /// <param name="isOptional">Whether the channel is optional</param>
        /// <param name="threshold1">The low to high (rising) threshold</param>
        /// <param name="threshold2">The high to low (falling) threshold</param>
        public ProtocolChannelDefinition(string displayName, bool isOptional, float threshold1, float threshold2)
        {
            // The display name should match the channel settings name, according to the
            // DisplayName summary.
            DisplayName = displayName;
            IsOptional = isOptional;
            // Two thresholds give hysteresis. Threshold1 is used for rising transitions and
            // Threshold2 for falling ones. The order of the two is not checked.
            Threshold1 = threshold1;
            // The thresholds are stored exactly as passed.
            Threshold2 = threshold2;
        }
    }
}
