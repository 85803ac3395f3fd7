using System;

namespace QuavoRix
{
    public static class BinaryTools
    {
        /// <summary>
        /// Bit bitIndex of the bytes read as one bit array: bit 0 is the most significant bit of
        /// the first byte, bit 8 that of the second, as in OBD support bit masks.
        /// </summary>
        public static bool BitIsSet(byte[] bytes, int bitIndex)
            => ((bytes[bitIndex / 8] >> (7 - (bitIndex % 8))) & 1) != 0;

        /// <summary>
        /// Bit 0 is the least significant bit, bit 7 the sign bit.
        /// </summary>
        public static bool BitIsNotSet(this byte value, int bitIndex)
            => ((value >> bitIndex) & 1) == 0;

        public static byte InvertBits(this byte value)
            => (byte)~value;

        public static byte[] InvertBits(this byte[] bytes)
        {
            var result = new byte[bytes.Length];
            for (var i = 0; i < bytes.Length; i++)
                result[i] = (byte)~bytes[i];
            return result;
        }
    
        /// <summary>
        /// Upper-case two-digit hex per byte, separated by spaces, e.g. "7E 8A 02".
        /// </summary>
        public static string ToHexString(this byte[] bytes)
            => string.Join(" ", Array.ConvertAll(bytes, b => b.ToString("X2")));
    }
}
