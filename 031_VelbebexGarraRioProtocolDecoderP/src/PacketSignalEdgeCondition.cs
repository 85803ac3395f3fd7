using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Signal Edge Packet Condition
    /// </summary>
    [Serializable]
    public class PacketSignalEdgeCondition : IPacketCondition
    {
        /// <summary>The type of signal condition</summary>
        public Type Type { get { return typeof(SignalEdge); } }
        /// <summary>The value of the condition</summary>
        public object Value { get; private set; }
        /// <summary>The group of settings to show this condition in</summary>
        public string ShowInAdvancedSettings { get; private set; }
    
        /// <summary>Create signal edge packet condition</summary>
        /// <param name="conditionValue">The required signal change</param>
        /// <param name="showInAdvancedSettings">The group of settings to show this condition in</param>
        public PacketSignalEdgeCondition(SignalEdge conditionValue, string showInAdvancedSettings = null)
        {
            // The edge is boxed into the object-typed Value, and Type always reports SignalEdge.
            // Readers cast Value back using Type, so these two must stay in agreement.
            Value = conditionValue;
            // A null group means the condition is not placed in any advanced settings group.
            ShowInAdvancedSettings = showInAdvancedSettings;
        }
    }
}
