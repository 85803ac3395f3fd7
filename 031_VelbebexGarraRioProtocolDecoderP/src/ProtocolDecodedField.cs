using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of a Decoded Field
    /// </summary>
    [Serializable]
    public class ProtocolDecodedField : IProtocolDecodedField
    {
        /// <summary>The raw binary value of the field as a string (e.g. 0 1 1 0 1)</summary>
        public string Raw { get; private set; }
        /// <summary>The current formatted form of the data</summary>
        public string Changed { get; set; }
        /// <summary>Whether the data is valid</summary>
        public bool CanAccess { get; private set; }

        /// <summary>Create a protocol decoder field</summary>
        /// <param name="raw">The raw form of the data (as 0 1 1 0...)</param>
        /// <param name="changed">The display formatted data</param>
        /// <param name="canAccess">Whether the data is valid</param>
        public ProtocolDecodedField(string raw, string changed, bool canAccess)
        {
            // Raw is fixed at construction, while Changed stays writable. This lets later
            // formatting replace the display text without losing the original bits.
            Raw = raw;
            Changed = changed;
            // CanAccess cannot be changed after construction, so a field marked invalid stays
            // invalid.
            CanAccess = canAccess;
        }
    }
}
