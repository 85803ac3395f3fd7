/*
 * Static helpers that coerce loosely typed values (boxed numbers, chars, booleans) into fixed
 * numeric types, sum them, combine them bitwise, shift them and read byte sequences as big-endian
 * signed or unsigned numbers. The Object-taking converters test the runtime type in a fixed order
 * and fall back to zero for anything unrecognised, including null. The bitwise operations and
 * Boolean go through the private AsInt64, and Sum goes through Double. The bit-range extractors
 * clean their arguments with DoubleToInt and DoubleToByte before passing bytes to ArrayTools. Sum,
 * the bitwise operations and the byte decoders all return Double.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using QuavoRix;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
	public static class AdditionalFunctionsAvailableInDidResponseAdvancedFormulas
	{
		/// <summary>
		/// Returns the character's UTF-16 code unit, so Int('A') is 65.
		/// </summary>
		public static Int32 Int(Char value)
		{
			return (Int32)value;
		}

		/// <summary>
		/// Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		public static Int32 Int(Double value)
		{
			return (Int32)value;
		}

		public static Int32 Int32(Char value)
		{
			return (Int32)value;
		}

		public static Int32 Int32(Double value)
		{
			return (Int32)value;
		}

		public static Int64 Int64(Double value)
		{
			return (Int64)value;
		}

		public static Char Char(Double value)
		{
			return (Char)value;
		}

		/// <summary>
		/// Yields the digit characters '1' and '0', not code points 1 and 0, so Int(Char(true)) is
		/// 49.
		/// </summary>
		public static Char Char(Boolean value)
		{
			return value ? '1' : '0';
		}

		public static Int32 Int(Single value)
		{
			return (Int32)value;
		}

		public static Int32 Int32(Single value)
		{
			return (Int32)value;
		}

		public static Int64 Int64(Single value)
		{
			return (Int64)value;
		}

		public static Int64 Int64(Char value)
		{
			return value;
		}

		public static Char Char(Single value)
		{
			return (Char)value;
		}

		public static Char Char(Int32 value)
		{
			return (Char)value;
		}

		public static Char Char(Int64 value)
		{
			return (Char)value;
		}

		/// <summary>
		/// Builds a one-character string from the character itself rather than from its numeric
		/// code.
		/// </summary>
		public static String String(Char value)
		{
			return new String(value, 1);
		}

		/// <summary>
		/// Calls ToString on the value, so a null argument throws NullReferenceException.
		/// </summary>
		public static String String(Object value)
		{
			return value.ToString();
		}

		/// <summary>
		/// True means the value is nonzero after AsInt64, which truncates first: 0.5 gives false,
		/// and strings or null give false.
		/// </summary>
		public static Boolean Boolean(Object value)
		{
			return AsInt64(value) != 0;
		}

		public static Boolean Bool(Object value)
		{
			return Boolean(value);
		}

		/// <summary>
		/// Appends each argument's text in order; StringBuilder.Append adds nothing for a null
		/// element, so Concat("a", null, 1) is "a1".
		/// </summary>
		public static String Concat(params Object[] args)
		{
			var sb = new StringBuilder();
			foreach (var o in args)
				sb.Append(o);
			return sb.ToString();
		}

		/// <summary>
		/// The first matching type test wins; true and false map to 1.0 and 0.0, and strings, null
		/// and unlisted types all give 0.0.
		/// </summary>
		public static Double Double(Object value)
		{
			Char? @char;

			if (value is Int32 valueAsInt32)
				return valueAsInt32;

			if (value is Int64 valueAsInt64)
				return valueAsInt64;

			if ((@char = value as Char?) != null)
				return @char.Value;

			if (value is Double valueAsDouble)
				return valueAsDouble;

			if (value is Single valueAsSingle)
				return valueAsSingle;

			if (value is Boolean valueAsBool)
				return valueAsBool ? 1.0 : 0.0;

			if (value is UInt32 valueAsUInt32)
				return valueAsUInt32;

			if (value is UInt64 valueAsUInt64)
				return valueAsUInt64;

			if (value is Int16 valueAsInt16)
				return valueAsInt16;

			if (value is UInt16 valueAsUInt16)
				return valueAsUInt16;

			if (value is Byte valueAsUInt8)
				return valueAsUInt8;

			if (value is SByte valueAsInt8)
				return valueAsInt8;

			return 0.0;
		}

		/// <summary>
		/// Unlike a plain cast, out-of-range values do not wrap; after truncation anything outside
		/// 0..255 gives 0. So 255.9 gives 255, while 256 and -1 give 0. Null and unlisted types
		/// also give 0.
		/// </summary>
		public static Byte Byte(Object value)
		{
			if (value is Byte)
				return (Byte) value;

			if (value is Double valueAsDouble)
			{
				var valueAsDoubleAndWithoutDecimals = Math.Truncate(valueAsDouble);
				if (valueAsDoubleAndWithoutDecimals >= System.Byte.MinValue && valueAsDoubleAndWithoutDecimals <= System.Byte.MaxValue)
					return (Byte)valueAsDoubleAndWithoutDecimals;
				return default(Byte);
			}

			if (value is Single valueAsSingle)
			{
				var valueAsSingleAndWithoutDecimals = (Single)Math.Truncate(valueAsSingle);
				if (valueAsSingleAndWithoutDecimals >= System.Byte.MinValue && valueAsSingleAndWithoutDecimals <= System.Byte.MaxValue)
					return (Byte)valueAsSingleAndWithoutDecimals;
				return default(Byte);
			}

			if (value is Int32)
			{
				var valueAsInt32 = (Int32) value;
				if (valueAsInt32 >= System.Byte.MinValue && valueAsInt32 <= System.Byte.MaxValue)
					return (Byte)valueAsInt32;
				return default(Byte);
			}

			if (value is Int16)
			{
				var valueAsInt16 = (Int16) value;
				if (valueAsInt16 >= System.Byte.MinValue && valueAsInt16 <= System.Byte.MaxValue)
					return (Byte)valueAsInt16;
				return default(Byte);
			}

			if (value is Int64)
			{
				var valueAsInt64 = (Int64) value;
				if (valueAsInt64 >= System.Byte.MinValue && valueAsInt64 <= System.Byte.MaxValue)
					return (Byte)valueAsInt64;
				return default(Byte);
			}

			if (value is UInt32)
			{
				var valueAsUint32 = (UInt32) value;
				if (valueAsUint32 <= System.Byte.MaxValue)
					return (Byte)valueAsUint32;
				return default(Byte);
			}

			if (value is UInt16)
			{
				var valueAsUint16 = (UInt16) value;
				if (valueAsUint16 <= System.Byte.MaxValue)
					return (Byte)valueAsUint16;
				return default(Byte);
			}

			if (value is UInt64)
			{
				var valueAsUint64 = (UInt64) value;
				if (valueAsUint64 <= System.Byte.MaxValue)
					return (Byte)valueAsUint64;
				return default(Byte);
			}

			if (value is Boolean)
			{
				var valueAsBool = (Boolean) value;
				return (Byte)(valueAsBool ? 1 : 0);
			}

			if (value is Char)
			{
				var valueAsChar = (Char) value;
				if (valueAsChar <= System.Byte.MaxValue)
					return (Byte)valueAsChar;
				return default(Byte);
			}

			if (value is SByte)
			{
				var valueAsInt8 = (SByte) value;
				if (valueAsInt8 >= System.Byte.MinValue)
					return (Byte)valueAsInt8;
				return default(Byte);
			}
			return default(Byte);
		}

		/// <summary>
		/// Handles fewer types than Double: unsigned integers, Int16, Byte and SByte fall through
		/// to 0f. Double input loses precision in the narrowing cast.
		/// </summary>
		public static Single Single(Object value)
		{
			Char? @char;

			if (value is Int32 valueAsInt32)
				return valueAsInt32;

			if (value is Int64 valueAsInt64)
				return valueAsInt64;

			if ((@char = value as Char?) != null)
				return @char.Value;

			if (value is Double valueAsDouble)
				return (Single)valueAsDouble;

			if (value is Single valueAsSingle)
				return valueAsSingle;

			if (value is Boolean valueAsBool)
				return valueAsBool ? 1 : 0;

			return 0f;
		}

		/// <summary>
		/// Each argument passes through Double, so unsupported values add 0, and an empty call
		/// returns 0.
		/// </summary>
		public static Double Sum(params Object[] args)
		{
			Double sum = 0;
			foreach (var arg in args)
				sum += Double(arg);
			return sum;
		}

		/// <summary>
		/// Operands are reduced by AsInt64, so fractions are dropped before combining:
		/// BitwiseAnd(3.9, 1) is 3 &amp; 1 = 1. The signature requires at least two operands, and
		/// the Int64 result is returned as Double.
		/// </summary>
		public static Double BitwiseAnd(Object arg1, Object arg2, params Object[] args)
		{
			var result = AsInt64(arg1) & AsInt64(arg2);
			for (var i = 0; i < args.Length; i++)
			{
				var argAsInt64 = AsInt64(args[i]);
				result &= argAsInt64;
			}
			return result;
		}

		/// <summary>
		/// Uses the same operand handling as BitwiseAnd, so BitwiseOr(1, 2, 4.5) is 1 | 2 | 4 = 7.
		/// </summary>
		public static Double BitwiseOr(Object arg1, Object arg2, params Object[] args)
		{
			var result = AsInt64(arg1) | AsInt64(arg2);
			for (var i = 0; i < args.Length; i++)
			{
				var argAsInt64 = AsInt64(args[i]);
				result |= argAsInt64;
			}
			return result;
		}

		/// <summary>
		/// Uses the same operand handling as BitwiseAnd, so BitwiseXor(6, 3) is 5.
		/// </summary>
		public static Double BitwiseXor(Object arg1, Object arg2, params Object[] args)
		{
			var result = AsInt64(arg1) ^ AsInt64(arg2);
			for (var i = 0; i < args.Length; i++)
			{
				var argAsInt64 = AsInt64(args[i]);
				result ^= argAsInt64;
			}
			return result;
		}

		/// <summary>
		/// C# masks an Int32 shift count to its low five bits, so LeftShift(1, 33) equals
		/// LeftShift(1, 1), which is 2. The right shift is arithmetic and keeps the sign.
		/// </summary>
		public static Int32 LeftShift(Int32 value, Int32 shiftCount)
		{
			return value << shiftCount;
		}

		public static Int32 RightShift(Int32 value, Int32 shiftCount)
		{
			return value >> shiftCount;
		}

		/// <summary>
		/// An Int64 shift count is masked to six bits, so shifting by 64 leaves the value
		/// unchanged.
		/// </summary>
		public static Int64 LeftShift(Int64 value, Int32 shiftCount)
		{
			return value << shiftCount;
		}

		public static Int64 RightShift(Int64 value, Int32 shiftCount)
		{
			return value >> shiftCount;
		}

		/// <summary>
		/// The value is truncated to Int64 before shifting, and the shifted integer is returned as
		/// Double: LeftShift(2.7, 1) is 2 &lt;&lt; 1 = 4.
		/// </summary>
		public static Double LeftShift(Double value, Int32 shiftCount)
		{
			var valueAsInt64 = (Int64) value;
			return valueAsInt64 << shiftCount;
		}

		public static Double RightShift(Double value, Int32 shiftCount)
		{
			var valueAsInt64 = (Int64) value;
			return valueAsInt64 >> shiftCount;
		}

		/// <summary>
		/// Works like the Double overloads, but the Int64 result is narrowed to Single, which can
		/// round integers above 2^24.
		/// </summary>
		public static Single LeftShift(Single value, Int32 shiftCount)
		{
			var valueAsInt64 = (Int64) value;
			return valueAsInt64 << shiftCount;
		}

		public static Single RightShift(Single value, Int32 shiftCount)
		{
			var valueAsInt64 = (Int64) value;
			return valueAsInt64 >> shiftCount;
		}

		/// <summary>
		/// The cast truncates the shift count before the usual masking, so a count of 1.9 shifts by
		/// 1.
		/// </summary>
		public static Int32 LeftShift(Int32 value, Double shiftCount)
		{
			return value << (Int32)shiftCount;
		}

		public static Int32 RightShift(Int32 value, Double shiftCount)
		{
			return value >> (Int32)shiftCount;
		}

		public static Int64 LeftShift(Int64 value, Double shiftCount)
		{
			return value << (Int32)shiftCount;
		}

		public static Int64 RightShift(Int64 value, Double shiftCount)
		{
			return value >> (Int32)shiftCount;
		}

		public static Double LeftShift(Double value, Double shiftCount)
		{
			var valueAsInt64 = (Int64)value;
			return valueAsInt64 << (Int32)shiftCount;
		}

		public static Double RightShift(Double value, Double shiftCount)
		{
			var valueAsInt64 = (Int64) value;
			return valueAsInt64 >> (Int32)shiftCount;
		}

		public static Single LeftShift(Single value, Double shiftCount)
		{
			var valueAsInt64 = (Int64)value;
			return valueAsInt64 << (Int32)shiftCount;
		}

		public static Single RightShift(Single value, Double shiftCount)
		{
			var valueAsInt64 = (Int64) value;
			return valueAsInt64 >> (Int32)shiftCount;
		}

		/// <summary>
		/// Reads the bytes as one big-endian unsigned number: {0x12, 0x34} gives 0x12 * 256 + 0x34
		/// = 4660. Null or empty input gives 0. The Double accumulator is exact only up to 2^53, so
		/// inputs longer than six bytes can round.
		/// </summary>
		public static Double Unsigned(params Byte[] bytes)
		{
			Double value = 0;
			if (bytes != null)
				foreach (var currentByte in bytes)
					value = (value * 256) + currentByte;
			return value;
		}

		/// <summary>
		/// Elements are not clipped to bytes, so {1, 300} gives 1 * 256 + 300 = 556, and fractions
		/// carry into the result.
		/// </summary>
		public static Double Unsigned(params Double[] bytes)
		{
			Double value = 0;
			if (bytes != null)
				foreach (var currentByte in bytes)
					value = (value * 256) + currentByte;
			return value;
		}

		/// <summary>
		/// If the first byte's top bit is clear, the unsigned value is returned. Otherwise the
		/// value of the inverted bytes is taken, one is added and the sum is negated: {0xFF, 0xFE}
		/// becomes {0x00, 0x01}, then 1, then -2. Null or empty input gives 0.
		/// </summary>
		public static Double Signed(params Byte[] bytes)
		{
			if (bytes.IsNullOrEmpty() || bytes[0].BitIsNotSet(7))
				return Unsigned(bytes);
			return -(Unsigned(bytes.InvertBits()) + 1);
		}

		/// <summary>
		/// Only the first element is cast to Byte for the sign test. The negative branch uses the
		/// Double[] InvertBits, which casts every element to Byte before inverting it.
		/// </summary>
		public static Double Signed(params Double[] bytes)
		{
			if (bytes.IsNullOrEmpty() || ((Byte) bytes[0]).BitIsNotSet(7))
				return Unsigned(bytes);
			return -(Unsigned(bytes.InvertBits()) + 1);
		}

		/// <summary>
		/// Position and count are truncated and become 0 outside Int32 range. Each value becomes a
		/// byte, and anything outside 0..255 turns into 0 rather than wrapping.
		/// </summary>
		public static Double BitsToSignedInteger(Double bitPosition, Double bitCount, params Double[] values)
		{
			return BitsToSignedInteger(DoubleToInt(bitPosition), DoubleToInt(bitCount), ConvertDoubleArrayToByteArray(values));
		}

		/// <summary>
		/// Cleans its arguments like BitsToSignedInteger, and the bits are read most significant
		/// byte first.
		/// </summary>
		public static Double BitsToUnsignedInteger(Double bitPosition, Double bitCount, params Double[] values)
		{
			return BitsToUnsignedInteger(DoubleToInt(bitPosition), DoubleToInt(bitCount), ConvertDoubleArrayToByteArray(values));
		}

		/// <summary>
		/// Converts any object to an Int64 value.
		/// </summary>
		private static Int64 AsInt64(Object value)
		{
			// The type tests follow the same order as Double(Object). Doubles and singles are
			// truncated toward zero, booleans give 1 or 0, and null or unlisted types give 0.
			Boolean? @bool;
			Char? @char;

			if (value is Int32 valueAsInt32)
				return valueAsInt32;

			if (value is Int64 valueAsInt64)
				return valueAsInt64;

			if ((@char = value as Char?) != null)
				return @char.Value;

			if (value is Double valueAsDouble)
				return (Int64) valueAsDouble;

			if (value is Single valueAsSingle)
				return (Int64) valueAsSingle;

			if ((@bool = value as Boolean?) != null)
				return @bool.Value ? 1 : 0;

			if (value is UInt32 valueAsUInt32)
				return valueAsUInt32;

			if (value is UInt64 valueAsUInt64)
				return (Int64) valueAsUInt64;

			if (value is Int16 valueAsInt16)
				return valueAsInt16;

			if (value is UInt16 valueAsUInt16)
				return valueAsUInt16;

			if (value is Byte valueAsUInt8)
				return valueAsUInt8;

			if (value is SByte valueAsInt8)
				return valueAsInt8;

			return 0;
		}

		/// <summary>
		/// Inverts bits, and converts to bytes.
		/// </summary>
		private static Byte[] InvertBits(this Double[] array)
		{
			// The output array has the input's length, and the cast drops each element's
			// fractional part before inversion.
			var result = new Byte[array.Length];
			for (var i = 0; i < array.Length; i++)
			{
				var currentValue = (Byte) array[i];
				result[i] = currentValue.InvertBits();
			}
			return result;
		}

		private static Double BitsToUnsignedInteger(Int32 bitPosition, Int32 bitCount, params Byte[] bytes)
		{
			// Bit counts outside 0..64 return 0 at once; only the count is checked here, not the
			// position.
			if (bitCount < 0 | bitCount > 64)
				return 0;

			return ArrayTools.ConvertBitRangeToUInt64(bytes, bitPosition, bitCount, ByteOrder.MostSignificantFirst);
		}

		private static Double BitsToSignedInteger(Int32 bitPosition, Int32 bitCount, params Byte[] bytes)
		{
			if (bitCount < 0 | bitCount > 64)
				return 0;

			return ArrayTools.ConvertBitRangeToInt64(bytes, bitPosition, bitCount, ByteOrder.MostSignificantFirst);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static Int32 DoubleToInt(Double value)
		{
			// After truncation, values outside Int32 range give 0 instead of reaching the cast.
			value = value.Truncate();
			if (value >= System.Int32.MinValue && value <= System.Int32.MaxValue)
				return (Int32)value;
			return 0;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static Byte DoubleToByte(Double value)
		{
			// Uses the same scheme for bytes: 255.7 gives 255, while 256 and -1 give 0.
			value = value.Truncate();
			if (value >= System.Byte.MinValue && value <= System.Byte.MaxValue)
				return (Byte)value;
			return 0;
		}

		private static Byte[] ConvertDoubleArrayToByteArray(Double[] array)
		{
			// Converts element by element through DoubleToByte, keeping order and length; a null
			// array throws when Length is read.
			var result = new Byte[array.Length];
			for (var i = 0; i < array.Length; i++)
				result[i] = DoubleToByte(array[i]);
			return result;
		}
	}
}
