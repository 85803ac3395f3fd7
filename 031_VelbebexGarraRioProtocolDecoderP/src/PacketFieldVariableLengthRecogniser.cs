using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>A packet field variable length recogniser definition</summary>
    [Serializable]
    public class PacketFieldVariableLengthRecogniser : IPacketFieldVariableLengthRecogniser
    {
        /// <summary>The field start pattern</summary>
        public string FieldStartPattern { get; private set; }
        /// <summary>The field end pattern</summary>
        public string FieldEndPattern { get; private set; }

        /// <summary>Create a packet field variable length recogniser</summary>
        /// <param name="startPattern">The field start pattern</param>
        /// <param name="endPattern">The field end pattern</param>
        public PacketFieldVariableLengthRecogniser(string startPattern, string endPattern)
        {
            // Both patterns are stored exactly as passed, with no checking. A null or empty
            // pattern is kept as it is.
            FieldStartPattern = startPattern;
            FieldEndPattern = endPattern;
        }
    }
}
