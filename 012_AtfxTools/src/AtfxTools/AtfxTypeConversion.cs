/*
 * Translates between three vocabularies for measurement data types: .NET numeric types, the
 * OdsDataType enumeration with its upper-case DT_ names, and the TypeSpecDataType enumeration with
 * its lower-case names. Each string-to-enum parser is the exact inverse of its enum-to-string
 * partner. The cross conversions between OdsDataType and TypeSpecDataType are many-to-one and
 * throw AtfxWriterException where there is no counterpart. Unknown input throws
 * ArgumentOutOfRangeException, except in the .NET type lookups, which return null.
 * ConvertDateTimeToTDate adds a fixed-width digit string for timestamps, and every member is
 * static and stateless, so calls may come in any order.
 */
using System;

namespace AtfxTools
{
    public static class AtfxTypeConversion
    {
        /// <summary>
        /// Builds a 17-character string of digits: year, month, day, hour, minute, second and
        /// millisecond in that order, with no separators. Each part is left-padded with zeros to a
        /// fixed width, so positions never shift: year 5 becomes 0005, month 3 becomes 03 and
        /// millisecond 7 becomes 007. The DateTime is used as given, with no conversion between
        /// local time and UTC, and anything finer than a millisecond is dropped.
        /// </summary>
        public static string ConvertDateTimeToTDate(DateTime value)
        {
            var year = value.Year.ToString().PadLeft(4, '0');
            var month = value.Month.ToString().PadLeft(2, '0');
            var day = value.Day.ToString().PadLeft(2, '0');
            var hour = value.Hour.ToString().PadLeft(2, '0');
            var minute = value.Minute.ToString().PadLeft(2, '0');
            var second = value.Second.ToString().PadLeft(2, '0');
            var millisecond = value.Millisecond.ToString().PadLeft(3, '0');
            return year + month + day + hour + minute + second + millisecond;
        }

        /// <summary>
        /// Chains the two lookups. An unsupported type such as decimal gives null rather than an
        /// exception, while typeof(int) becomes "DT_LONG" by way of OdsDataType.Long.
        /// </summary>
        public static string ConvertDotNetNumberTypeToOdsTypeAsString(Type t)
        {
            var dt = ConvertDotNetNumberTypeToOdsType(t);
            return dt.HasValue ? ConvertOdsDataTypeToString(dt.Value) : null;
        }

        /// <summary>
        /// Compares types by exact identity, so only float, double, short, int and long are
        /// recognised. Byte, unsigned types and nullable wrappers such as int? fall through to
        /// null.
        /// </summary>
        public static OdsDataType? ConvertDotNetNumberTypeToOdsType(Type t)
        {
            if (t == typeof(float))
            {
                return OdsDataType.Float;
            }

            if (t == typeof(double))
            {
                return OdsDataType.Double;
            }

            if (t == typeof(short))
            {
                return OdsDataType.Short;
            }

            // The 32-bit int maps to Long and the 64-bit long to LongLong, so the ODS name Long
            // does not mean the .NET long.
            if (t == typeof(int))
            {
                return OdsDataType.Long;
            }

            if (t == typeof(long))
            {
                return OdsDataType.LongLong;
            }

            return null;
        }

        /// <summary>
        /// Covers the same five types and returns null for anything else, like
        /// ConvertDotNetNumberTypeToOdsType. It picks the members without a byte-order suffix. The
        /// two methods agree: ConvertToOdsDataType applied to each result here gives what the other
        /// method returns for that type, and a change to one should be mirrored in the other.
        /// </summary>
        public static TypeSpecDataType? ConvertDotNetNumberTypeToTypeSpecDataType(Type t)
        {
            if (t == typeof(float))
            {
                return TypeSpecDataType.IeeeFloat4;
            }

            if (t == typeof(double))
            {
                return TypeSpecDataType.IeeeFloat8;
            }

            if (t == typeof(short))
            {
                return TypeSpecDataType.Short;
            }

            if (t == typeof(int))
            {
                return TypeSpecDataType.Long;
            }

            if (t == typeof(long))
            {
                return TypeSpecDataType.LongLong;
            }

            return null;
        }
        
        /// <summary>
        /// Parses a TypeSpec name regardless of case, so "IEEEFLOAT8_BEO" and "ieeefloat8_beo" both
        /// give Ieeefloat8BigEndian. A null argument fails at the lower-casing step, before the
        /// switch is reached. Each entry is the exact inverse of ConvertTypeSpecDataTypeToString,
        /// so a new member needs a matching entry in both switches.
        /// </summary>
        public static TypeSpecDataType ConvertStringToTypeSpecDataType(string s)
        {
            s = s.ToLowerInvariant();

            switch (s)
            {
                case "dt_boolean": return TypeSpecDataType.Boolean;
                case "dt_byte": return TypeSpecDataType.Byte;
                case "dt_short": return TypeSpecDataType.Short;
                case "dt_long": return TypeSpecDataType.Long;
                case "dt_longlong": return TypeSpecDataType.LongLong;
                case "ieeefloat4": return TypeSpecDataType.IeeeFloat4;
                case "ieeefloat8": return TypeSpecDataType.IeeeFloat8;
                case "dt_short_beo": return TypeSpecDataType.ShortBigEndian;
                case "dt_long_beo": return TypeSpecDataType.LongBigEndian;
                case "dt_longlong_beo": return TypeSpecDataType.LongLongBigEndian;
                case "ieeefloat4_beo": return TypeSpecDataType.Ieeefloat4BigEndian;
                case "ieeefloat8_beo": return TypeSpecDataType.Ieeefloat8BigEndian;
                case "dt_string": return TypeSpecDataType.String;
                case "dt_bytestr": return TypeSpecDataType.ByteStr;
                case "dt_bytestr_beo": return TypeSpecDataType.ByteStrBigEndian;
                case "dt_sbyte": return TypeSpecDataType.SByte;
                case "dt_sbyte_flags_beo": return TypeSpecDataType.SByteFlagsBigEndian;
                case "dt_ushort": return TypeSpecDataType.UShort;
                case "dt_ushort_beo": return TypeSpecDataType.UShortBigEndian;
                case "dt_ulong": return TypeSpecDataType.ULong;
                case "dt_ulong_beo": return TypeSpecDataType.ULongBigEndian;
                case "dt_string_utf8": return TypeSpecDataType.StringUtf8;
                case "dt_string_utf8_flags_beo": return TypeSpecDataType.StringUtf8FlagsBigEndian;
                case "dt_bit_int": return TypeSpecDataType.BitInt;
                case "dt_bit_int_beo": return TypeSpecDataType.BitIntBigEndian;
                case "dt_bit_uint": return TypeSpecDataType.BitUint;
                case "dt_bit_uint_beo": return TypeSpecDataType.BitUIntBigEndian;
                case "dt_bit_ieeefloat": return TypeSpecDataType.BitIeeeFloat;
                case "dt_bit_ieeefloat_beo": return TypeSpecDataType.BitIeeeFloatBigEndian;
                case "dt_bytestr_leo": return TypeSpecDataType.ByteStrLittleEndian;
                default:
                    // The exception carries the lower-cased text, not the caller's original
                    // spelling.
                    throw new ArgumentOutOfRangeException("s", s, null);
            }
        }

        /// <summary>
        /// Returns the lower-case spelling that ConvertStringToTypeSpecDataType accepts, so writing
        /// a value and parsing it back gives the same member.
        /// </summary>
        public static string ConvertTypeSpecDataTypeToString(TypeSpecDataType dataType)
        {
            switch (dataType)
            {
                case TypeSpecDataType.Boolean: return "dt_boolean";
                case TypeSpecDataType.Byte: return "dt_byte";
                case TypeSpecDataType.Short: return "dt_short";
                case TypeSpecDataType.Long: return "dt_long";
                case TypeSpecDataType.LongLong: return "dt_longlong";
                case TypeSpecDataType.IeeeFloat4: return "ieeefloat4";
                case TypeSpecDataType.IeeeFloat8: return "ieeefloat8";
                case TypeSpecDataType.ShortBigEndian: return "dt_short_beo";
                case TypeSpecDataType.LongBigEndian: return "dt_long_beo";
                case TypeSpecDataType.LongLongBigEndian: return "dt_longlong_beo";
                case TypeSpecDataType.Ieeefloat4BigEndian: return "ieeefloat4_beo";
                case TypeSpecDataType.Ieeefloat8BigEndian: return "ieeefloat8_beo";
                case TypeSpecDataType.String: return "dt_string";
                case TypeSpecDataType.ByteStr: return "dt_bytestr";
                case TypeSpecDataType.ByteStrBigEndian: return "dt_bytestr_beo";
                case TypeSpecDataType.SByte: return "dt_sbyte";
                case TypeSpecDataType.SByteFlagsBigEndian: return "dt_sbyte_flags_beo";
                case TypeSpecDataType.UShort: return "dt_ushort";
                case TypeSpecDataType.UShortBigEndian: return "dt_ushort_beo";
                case TypeSpecDataType.ULong: return "dt_ulong";
                case TypeSpecDataType.ULongBigEndian: return "dt_ulong_beo";
                case TypeSpecDataType.StringUtf8: return "dt_string_utf8";
                case TypeSpecDataType.StringUtf8FlagsBigEndian: return "dt_string_utf8_flags_beo";
                case TypeSpecDataType.BitInt: return "dt_bit_int";
                case TypeSpecDataType.BitIntBigEndian: return "dt_bit_int_beo";
                case TypeSpecDataType.BitUint: return "dt_bit_uint";
                case TypeSpecDataType.BitUIntBigEndian: return "dt_bit_uint_beo";
                case TypeSpecDataType.BitIeeeFloat: return "dt_bit_ieeefloat";
                case TypeSpecDataType.BitIeeeFloatBigEndian: return "dt_bit_ieeefloat_beo";
                case TypeSpecDataType.ByteStrLittleEndian: return "dt_bytestr_leo";
                // Reached by any value not listed above, such as an integer cast to the enum.
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null);
            }
        }

        /// <summary>
        /// Upper-cases the input so DT_ names match in any case; "dt_date" gives Date. Like its
        /// TypeSpec counterpart, it throws on unknown names and fails on null. Its table must stay
        /// the exact inverse of ConvertOdsDataTypeToString.
        /// </summary>
        public static OdsDataType ConvertStringToOdsDataType(string s)
        {
            s = s.ToUpperInvariant();

            switch (s)
            {
                case "DT_UNKNOWN": return OdsDataType.Unknown;
                case "DT_STRING": return OdsDataType.String;
                case "DT_SHORT": return OdsDataType.Short;
                case "DT_FLOAT": return OdsDataType.Float;
                case "DT_BOOLEAN": return OdsDataType.Boolean;
                case "DT_BYTE": return OdsDataType.Byte;
                case "DT_LONG": return OdsDataType.Long;
                case "DT_DOUBLE": return OdsDataType.Double;
                case "DT_LONGLONG": return OdsDataType.LongLong;
                case "DT_ID": return OdsDataType.Id;
                case "DT_DATE": return OdsDataType.Date;
                case "DT_BYTESTR": return OdsDataType.ByteStr;
                case "DT_BLOB": return OdsDataType.Blob;
                case "DT_COMPLEX": return OdsDataType.Complex;
                case "DT_DCOMPLEX": return OdsDataType.DComplex;
                case "DT_EXTERNALREFERENCE": return OdsDataType.ExternalReference;
                case "DT_ENUM": return OdsDataType.Enum;
                default:
                    throw new ArgumentOutOfRangeException("s", s, null);
            }
        }

        /// <summary>
        /// Returns the upper-case DT_ form; ConvertDotNetNumberTypeToOdsTypeAsString depends on
        /// this for its text.
        /// </summary>
        public static string ConvertOdsDataTypeToString(OdsDataType dt)
        {
            switch (dt)
            {
                case OdsDataType.Unknown: return "DT_UNKNOWN";
                case OdsDataType.String: return "DT_STRING";
                case OdsDataType.Short: return "DT_SHORT";
                case OdsDataType.Float: return "DT_FLOAT";
                case OdsDataType.Boolean: return "DT_BOOLEAN";
                case OdsDataType.Byte: return "DT_BYTE";
                case OdsDataType.Long: return "DT_LONG";
                case OdsDataType.Double: return "DT_DOUBLE";
                case OdsDataType.LongLong: return "DT_LONGLONG";
                case OdsDataType.Id: return "DT_ID";
                case OdsDataType.Date: return "DT_DATE";
                case OdsDataType.ByteStr: return "DT_BYTESTR";
                case OdsDataType.Blob: return "DT_BLOB";
                case OdsDataType.Complex: return "DT_COMPLEX";
                case OdsDataType.DComplex: return "DT_DCOMPLEX";
                case OdsDataType.ExternalReference: return "DT_EXTERNALREFERENCE";
                case OdsDataType.Enum: return "DT_ENUM";
                default:
                    throw new ArgumentOutOfRangeException(nameof(dt), dt, null);
            }
        }

        /// <summary>
        /// Chooses the TypeSpec type that stores values of an ODS type. Five ODS types (Unknown,
        /// Id, Blob, ExternalReference and Enum) have no counterpart and throw AtfxWriterException,
        /// so callers must filter them out or catch the exception. The mapping is lossy: passing
        /// the result back through ConvertToOdsDataType turns Date into String, Complex into Float
        /// and DComplex into Double. The other nine mapped types come back unchanged.
        /// </summary>
        public static TypeSpecDataType ConvertToTypeSpecDataType(OdsDataType value)
        {
            switch (value)
            {
                case OdsDataType.Unknown:
                    throw new AtfxWriterException("Conversion from DT_UNKNOWN to typespec_enum value is not possible.");

                case OdsDataType.String:
                    return TypeSpecDataType.String;

                case OdsDataType.Short:
                    return TypeSpecDataType.Short;

                case OdsDataType.Float:
                    return TypeSpecDataType.IeeeFloat4;

                case OdsDataType.Boolean:
                    return TypeSpecDataType.Boolean;

                case OdsDataType.Byte:
                    return TypeSpecDataType.Byte;

                case OdsDataType.Long:
                    return TypeSpecDataType.Long;

                case OdsDataType.Double:
                    return TypeSpecDataType.IeeeFloat8;

                case OdsDataType.LongLong:
                    return TypeSpecDataType.LongLong;

                case OdsDataType.Id:
                    throw new AtfxWriterException("Conversion from DT_ID to typespec_enum value is not possible.");

                // A date is carried in a String column, the kind of text ConvertDateTimeToTDate
                // produces.
                case OdsDataType.Date:
                    return TypeSpecDataType.String;

                // Byte strings take the explicitly little-endian member rather than plain ByteStr;
                // both map back to ByteStr in ConvertToOdsDataType.
                case OdsDataType.ByteStr:
                    return TypeSpecDataType.ByteStrLittleEndian;

                case OdsDataType.Blob:
                    throw new AtfxWriterException("Conversion from DT_BLOB to typespec_enum value is not possible.  No equivalent exists in LocalColumn values.");

                // Complex and DComplex share IeeeFloat4 and IeeeFloat8 with Float and Double, so
                // the TypeSpec result alone cannot tell a complex column from a real one.
                case OdsDataType.Complex:
                    return TypeSpecDataType.IeeeFloat4;

                case OdsDataType.DComplex:
                    return TypeSpecDataType.IeeeFloat8;

                case OdsDataType.ExternalReference:
                    throw new AtfxWriterException("Conversion from DT_EXTERNALREFERENCE to typespec_enum value is not possible.  No equivalent exists in LocalColumn values.");

                case OdsDataType.Enum:
                    throw new AtfxWriterException("Conversion from DT_ENUM to typespec_enum value is not possible.  No equivalent exists in LocalColumn values.");

                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Reduces a TypeSpec type to the ODS type of the values it holds, ignoring byte order and
        /// string encoding. Every BigEndian or LittleEndian variant and both UTF-8 forms land on
        /// the same ODS type as their plain member. The six dt_bit_ types throw
        /// AtfxWriterException, and the message names the lower-case spelling.
        /// </summary>
        public static OdsDataType ConvertToOdsDataType(TypeSpecDataType value)
        {
            switch (value)
            {
                case TypeSpecDataType.Boolean:
                    return OdsDataType.Boolean;

                case TypeSpecDataType.Byte:
                    return OdsDataType.Byte;

                case TypeSpecDataType.Short:
                    return OdsDataType.Short;

                case TypeSpecDataType.Long:
                    return OdsDataType.Long;

                case TypeSpecDataType.LongLong:
                    return OdsDataType.LongLong;

                case TypeSpecDataType.IeeeFloat4:
                    return OdsDataType.Float;

                case TypeSpecDataType.IeeeFloat8:
                    return OdsDataType.Double;

                // From here on, each BigEndian member resolves like its native-order one; for
                // example, Ieeefloat8BigEndian gives Double.
                case TypeSpecDataType.ShortBigEndian:
                    return OdsDataType.Short;

                case TypeSpecDataType.LongBigEndian:
                    return OdsDataType.Long;

                case TypeSpecDataType.LongLongBigEndian:
                    return OdsDataType.LongLong;

                case TypeSpecDataType.Ieeefloat4BigEndian:
                    return OdsDataType.Float;

                case TypeSpecDataType.Ieeefloat8BigEndian:
                    return OdsDataType.Double;

                case TypeSpecDataType.String:
                    return OdsDataType.String;

                case TypeSpecDataType.ByteStr:
                    return OdsDataType.ByteStr;

                case TypeSpecDataType.ByteStrBigEndian:
                    return OdsDataType.ByteStr;

                // Signed bytes and unsigned types move to a larger signed type rather than their
                // namesake: SByte to Short, UShort to Long (the type int maps to), and ULong to
                // LongLong. Their BigEndian and flags forms follow the same rule.
                case TypeSpecDataType.SByte:
                    return OdsDataType.Short;

                case TypeSpecDataType.SByteFlagsBigEndian:
                    return OdsDataType.Short;

                case TypeSpecDataType.UShort:
                    return OdsDataType.Long;

                case TypeSpecDataType.UShortBigEndian:
                    return OdsDataType.Long;

                case TypeSpecDataType.ULong:
                    return OdsDataType.LongLong;

                case TypeSpecDataType.ULongBigEndian:
                    return OdsDataType.LongLong;

                case TypeSpecDataType.StringUtf8:
                    return OdsDataType.String;

                case TypeSpecDataType.StringUtf8FlagsBigEndian:
                    return OdsDataType.String;

                case TypeSpecDataType.BitInt:
                    throw new AtfxWriterException("Conversion from dt_bit_int to datatype_enum value is not possible.");

                case TypeSpecDataType.BitIntBigEndian:
                    throw new AtfxWriterException("Conversion from dt_bit_int_beo to datatype_enum value is not possible.");

                case TypeSpecDataType.BitUint:
                    throw new AtfxWriterException("Conversion from dt_bit_uint to datatype_enum value is not possible.");

                case TypeSpecDataType.BitUIntBigEndian:
                    throw new AtfxWriterException("Conversion from dt_bit_uint_beo to datatype_enum value is not possible.");

                case TypeSpecDataType.BitIeeeFloat:
                    throw new AtfxWriterException("Conversion from dt_bit_ieeefloat to datatype_enum value is not possible.");

                case TypeSpecDataType.BitIeeeFloatBigEndian:
                    throw new AtfxWriterException("Conversion from dt_bit_ieeefloat_beo to datatype_enum value is not possible.");

                // Completes the pairing with ConvertToTypeSpecDataType, which emits this member
                // for ODS ByteStr.
                case TypeSpecDataType.ByteStrLittleEndian:
                    return OdsDataType.ByteStr;

                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
