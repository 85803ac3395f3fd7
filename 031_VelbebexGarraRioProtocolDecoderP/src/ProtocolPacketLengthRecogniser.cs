using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Packet Length Recognition
    /// </summary>
    [Serializable]
    public class ProtocolPacketLengthRecogniser : IProtocolPacketLengthRecogniser
    {
        /// <summary>The number of bits in the recogniser field</summary>
        public int BitCount { get; private set; }

        /// <summary>Settings label to show this recogniser definition with or empty</summary>
        public string ShowInAdvancedSettings { get; private set; }

        /// <summary>Create Protocol Packet Length Recogniser, no advanced label</summary>
        /// <param name="numBits">Number of bits in the field</param>
        public ProtocolPacketLengthRecogniser(int numBits)
        {
            // A count of 0 is the default used by BaseProtocolPlugin.PacketLength. This overload
            // sets the label to empty rather than null.
            BitCount = numBits;
            ShowInAdvancedSettings = string.Empty;
        }

        /// <summary>Create Protocol Packet Length Recogniser</summary>
        /// <param name="numBits">Number of bits in the field</param>
        /// <param name="showInAdvancedSettings">Settings label to show this recogniser definition with</param>
        public ProtocolPacketLengthRecogniser(int numBits, string showInAdvancedSettings)
        {
            // The bit count is stored unchecked, so negative values are kept as passed.
            BitCount = numBits;
            ShowInAdvancedSettings = showInAdvancedSettings;
        }
    }
}
