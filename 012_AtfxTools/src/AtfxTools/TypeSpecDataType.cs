using System;
using System.Linq;

namespace AtfxTools
{
    /// <summary>
    /// Type spec setting for each data component
    /// </summary>
    /// <remarks>
    /// Values from Table 5.13 in XCP-on-TCP/IP Specification Version 1.1 Release 3 September 2010
    /// </remarks>
    public enum TypeSpecDataType
    {
        /// <summary>
        /// Boolean, 8-bit, true/false
        /// </summary>
        Boolean = 0,

        /// <summary>
        /// Byte (aka unsigned char), 8-bit unsigned integer (0 to 255)
        /// </summary>
        Byte = 1,

        /// <summary>
        /// Signed short integer, 16-bit signed integer (-32768 to 32767)
        /// </summary>
        Short = 2,

        /// <summary>
        /// Signed long integer, 32-bit signed integer (-2147483648 to 2147483647)
        /// </summary>
        Long = 3,

        /// <summary>
        /// Signed long long integer, 64-bit signed interger (-9223372036854775808 to 9223372036854775807)
        /// </summary>
        LongLong = 4,

        /// <summary>
        /// 32-bit IEEE float, single precision floating point
        /// </summary>
        IeeeFloat4 = 5,

        /// <summary>
        /// 64-bit IEEE float, double precision floating point
        /// </summary>
        IeeeFloat8 = 6,

        /// <summary>
        /// Signed short integer, big endian byte order
        /// </summary>
        ShortBigEndian = 7,

        /// <summary>
        /// Signed long integer, big endian byte order
        /// </summary>
        LongBigEndian = 8,

        /// <summary>
        /// Signed long long integer, big endian byte order
        /// </summary>
        LongLongBigEndian = 9,

        /// <summary>
        /// 32-bit IEEE float, single precision floating point, big endian byte order
        /// </summary>
        Ieeefloat4BigEndian = 10,

        /// <summary>
        /// 64-bit IEEE float, double precision floating point, big endian byte order
        /// </summary>
        Ieeefloat8BigEndian = 11,

        /// <summary>
        /// Utf-8 encoded, NULL-terminated array of characters (string) with length <= MAX_CTO
        /// </summary>
        String = 12,

        /// <summary>
        /// Array of opaque bytes with length <= MAX_CTO (GET_ID will report the specified byte array length)
        /// </summary>
        ByteStr = 13,

        /// <summary>
        /// Array of opaque bytes with length <= MAX_CTO, big endian byte order (GET_ID will report the specified byte array length)
        /// </summary>
        ByteStrBigEndian = 14,

        /// <summary>
        /// Signed byte, 8-bit signed integer (-128 to 127)
        /// </summary>
        SByte = 15,

        /// <summary>
        /// Signed byte with bit fields, 8-bit signed integer (-128 to 127), bits [0] and [7] have no meanings, big endian byte order
        /// </summary>
        SByteFlagsBigEndian = 16,

        /// <summary>
        /// Unsigned short integer, 16-bit unsigned integer (0 to 65535)
        /// </summary>
        UShort = 17,

        /// <summary>
        /// Unsigned short integer, 16-bit unsigned integer (0 to 65535), big endian byte order
        /// </summary>
        UShortBigEndian = 18,

        /// <summary>
        /// Unsigned long integer, 32-bit unsigned integer (0 to 4294967295)
        /// </summary>
        ULong = 19,

        /// <summary>
        /// Unsigned long integer, 32-bit unsigned integer (0 to 4294967295), big endian byte order
        /// </summary>
        ULongBigEndian = 20,

        // new types
        StringUtf8 = 21,
        /// <summary>
        /// The values from 21 onward extend the table; these members have no documentation here, so
        /// their exact meaning is not described.
        /// </summary>
        StringUtf8FlagsBigEndian = 22,
        BitInt = 23,
        BitIntBigEndian = 24,
        BitUint = 25,
        BitUIntBigEndian = 26,
        BitIeeeFloat = 27,
        BitIeeeFloatBigEndian = 28,
        /// <summary>
        /// The numbers follow the external table and are the values received on input, so members
        /// must not be renumbered or reordered.
        /// </summary>
        ByteStrLittleEndian = 29,
    }
}
