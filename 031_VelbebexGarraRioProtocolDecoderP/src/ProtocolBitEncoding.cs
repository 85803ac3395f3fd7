using System;
using System.Text;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Bit Encoding
    /// </summary>
    [Serializable]
    public class ProtocolBitEncoding : IProtocolBitEncoding
    {
        /// <summary>
        /// The bit encoding to decode into
        /// </summary>
        public SerialBitEncoding BitEncoding { get; private set; }

        /// <summary>Create a protocol bit encoding</summary>
        /// <param name="bitEncoding">The bit encoding to decode into</param>
        public ProtocolBitEncoding(SerialBitEncoding bitEncoding)
        {
            // The encoding is the only state held, and it cannot be changed after construction.
            BitEncoding = bitEncoding;
        }
    }
}
