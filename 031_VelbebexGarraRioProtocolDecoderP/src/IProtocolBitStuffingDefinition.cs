namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Data structure for Protocol Bit Stuffing Definition
    /// </summary>
    public interface IProtocolBitStuffingDefinition
    {
        /// <summary>
        /// Number of bits that determine the start of bit removal | bbbbbb (pb)(pb)(pb)(db)bb
        /// </summary>
        int AfterEveryBitCount { get; }

        /// <summary>
        /// Bit count after AfterEveryBitCount reached, bits that should be removed (e.g. invert bit, then skip those next 2 bits)
        /// </summary>
        int SkipBitCount { get; }

        /// <summary>
        /// Need to get a bit pattern match before start bit removal
        /// </summary>
        bool NeedsPatternMatch { get; }
    }
}
