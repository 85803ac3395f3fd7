using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Signal Pattern Condition
    /// </summary>
    [Serializable]
    public class PacketSignalPatternCondition : IPacketCondition
    {
        /// <summary>The type of pattern condition</summary>
        public Type Type { get { return typeof(string); } }
        /// <summary>The value of the condition</summary>
        public object Value { get; private set; }
        /// <summary>The group of settings to show this condition</summary>
        public string ShowInAdvancedSettings { get; private set; }
        /// <summary>Whether to include the pattern in the field</summary>
        public bool IncludePatternInPacket { get; set; }

        /// <summary>Create a signal pattern packet condition</summary>
        /// <param name="conditionValue">The pattern where 1s are high and 0s are low e.g. 010000001000000000000</param>
        /// <param name="includePatternInField">Whether to include the matching pattern as part of the field</param>
        /// <param name="showInAdvancedSettings">The group of settings to show this condition</param>
        public PacketSignalPatternCondition(string conditionValue, bool includePatternInField = false, string showInAdvancedSettings = null)
        {
            // Value is the pattern string as given, for example "0100". Type always reports
            // string, so readers can cast Value without checking.
            Value = conditionValue;
            // Unlike the other members, this flag has a public setter, so it can be changed after
            // construction.
            IncludePatternInPacket = includePatternInField;
            ShowInAdvancedSettings = showInAdvancedSettings;
        }
    }
}
