using System;
using System.Collections;

namespace QuavoRix
{
    public static class ArrayTools
    {
        /// <summary>
        /// A shallow copy of the array; null gives null.
        /// </summary>
        public static T[] Copy<T>(T[] array)
            => array is null ? null : (T[])array.Clone();

        /// <summary>
        /// Joins the arrays in order into a new array. Null arrays count as empty.
        /// </summary>
        public static T[] Append<T>(params T[][] arrays)
        {
            var length = 0;
            foreach (var array in arrays)
                length += array?.Length ?? 0;

            var result = new T[length];
            var position = 0;
            foreach (var array in arrays)
            {
                if (array is null)
                    continue;
                Array.Copy(array, 0, result, position, array.Length);
                position += array.Length;
            }
            return result;
        }

        /// <summary>
        /// Reads bitCount bits starting at bitPosition, where bit 0 is the least significant bit of
        /// the whole multi-byte value that the bytes make in the given order. For example bytes
        /// 0x12 0x34 read most significant first, from bit 4 for 8 bits, give 0x23.
        /// </summary>
        public static ulong ConvertBitRangeToUInt64(byte[] bytes, int bitPosition, int bitCount, ByteOrder byteOrder)
        {
            if (bytes is null)
                throw new ArgumentNullException(nameof(bytes));
            if (bitCount < 0 || bitCount > 64)
                throw new ArgumentOutOfRangeException(nameof(bitCount), bitCount, "The bit count must be between 0 and 64.");
            if (bitPosition < 0 || bitPosition + bitCount > bytes.Length * 8)
                throw new ArgumentOutOfRangeException(nameof(bitPosition), bitPosition, "The bit range lies outside the bytes.");

            ulong result = 0;
            for (var i = bitCount - 1; i >= 0; i--)
            {
                var bitIndex = bitPosition + i;
                var byteIndex = byteOrder == ByteOrder.HighToLow ? bytes.Length - 1 - (bitIndex / 8) : bitIndex / 8;
                var bit = (bytes[byteIndex] >> (bitIndex % 8)) & 1;
                result = (result << 1) | (uint)bit;
            }
            return result;
        }

        /// <summary>
        /// As ConvertBitRangeToUInt64, with the top bit of the range read as the two's complement
        /// sign bit.
        /// </summary>
        public static long ConvertBitRangeToInt64(byte[] bytes, int bitPosition, int bitCount, ByteOrder byteOrder)
        {
            var value = ConvertBitRangeToUInt64(bytes, bitPosition, bitCount, byteOrder);
            if (bitCount > 0 && bitCount < 64 && (value & (1UL << (bitCount - 1))) != 0)
                value |= ulong.MaxValue << bitCount;
            return unchecked((long)value);
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
            => array is null || array.Length == 0;

        public static bool IndexIsInRange<T>(this T[] array, int index)
            => index >= 0 && index < array.Length;

        /// <summary>
        /// The index of the last element, -1 for an empty collection.
        /// </summary>
        public static int LastIndex(this ICollection collection)
            => collection.Count - 1;

        public static bool ValueAtIndexEquals(this byte[] array, int index, byte value)
            => array.IndexIsInRange(index) && array[index] == value;

        /// <summary>
        /// The elements from startIndex to the end, as a new array.
        /// </summary>
        public static T[] Subarray<T>(this T[] array, int startIndex)
        {
            var result = new T[array.Length - startIndex];
            Array.Copy(array, startIndex, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// A new array of the given length holding the leading elements; it is cut short or padded
        /// with default values.
        /// </summary>
        public static T[] CopyToNewArrayOfLength<T>(this T[] array, int length)
        {
            var result = new T[length];
            Array.Copy(array, result, Math.Min(length, array.Length));
            return result;
        }

        public static System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly<T>(this T[] array)
            => Array.AsReadOnly(array);
    }
}
