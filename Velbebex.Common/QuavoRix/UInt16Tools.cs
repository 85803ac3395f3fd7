/*
 * Splits a 16-bit value into its two bytes: for 0x1234, HighByte gives 0x12 and LowByte gives
 * 0x34.
 */
namespace QuavoRix
{
    public static class UInt16Tools
    {
        public static byte HighByte(this ushort value)
            => (byte)(value >> 8);

        public static byte LowByte(this ushort value)
            => (byte)value;
    }
}
