using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Bit Stuffing
    /// </summary>
    [Serializable]
    public class ProtocolBitStuffingDefinition : IProtocolBitStuffingDefinition
    {
        /// <summary>Bit Stuffing: number of bits that determins the start of bit removal</summary>
        public int AfterEveryBitCount { get; private set; }
        /// <summary>Bit Stuffing: bit count after AfterEveryBitCount reached, that bits should be removed (e.g. invert bit, then skip those next 2 bits)</summary>
        public int SkipBitCount { get; private set; }
        /// <summary>Bit Stuffing: need to get a bit pattern match before start bit removal</summary>
        public bool NeedsPatternMatch { get; private set; }

        /// <summary>Construct Protocol Bit Stuffing Definition</summary>
        /// <param name="afterEveryBitCount">The interval of bit removal</param>
        /// <param name="skipBitCount">The number of bits to remove after the AfterEveryBitCount bits have been reached</param>
        /// <param name="needsPatternMatch">Whether to require a bit pattern match before starting bit removal</param>
        public ProtocolBitStuffingDefinition(int afterEveryBitCount, int skipBitCount, bool needsPatternMatch)
        {
            // Worked example: with an after count of 5 and a skip count of 1, the bit that follows
            // every run of 5 bits is removed. Neither count is checked, so zero or negative values
            // are stored as passed.
            AfterEveryBitCount = afterEveryBitCount;
            SkipBitCount = skipBitCount;
            // When this is true, bit removal does not begin until a bit pattern has been matched.
            NeedsPatternMatch = needsPatternMatch;
        }
    }
}
