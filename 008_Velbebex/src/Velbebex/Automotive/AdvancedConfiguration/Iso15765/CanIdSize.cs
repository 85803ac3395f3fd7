using System;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    /// <summary>
    /// ElevenBit is 0, so HasFlag(ElevenBit) is always true. Both and BothElevenBitHasPriority
    /// share 0x800, and BothTwentyNineBitHasPriority is Both | TwentyNineBit = 0x900.
    /// </summary>
    [Flags]
    public enum CanIdSize : uint
    {

        /// <summary>
        ///  11bit
        /// </summary>
        ElevenBit = 0x00000000, //0b00000000_00000000_00000000_00000000

        /// <summary>
        ///  29bit
        /// </summary>
        TwentyNineBit = 0b00000000_00000000_00000001_00000000,

        /// <summary>
        ///  11bit and 29bit
        /// </summary>
        Both = 0b00000000_00000000_00001000_00000000,

        /// <summary>
        ///  11bit and 29bit, with 11bit having priority (checked first)
        /// </summary>
        BothElevenBitHasPriority = 0b00000000_00000000_00001000_00000000,

        /// <summary>
        ///  11bit and 29bit, with 29bit having priority (checked first)
        /// </summary>
        BothTwentyNineBitHasPriority = 0b00000000_00000000_00001001_00000000,

    }
}
