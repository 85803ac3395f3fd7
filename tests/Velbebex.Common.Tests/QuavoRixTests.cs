/*
 * Exercises shared helpers: hex-or-decimal parsing, and copying structs and arrays to and from
 * unmanaged memory. It also covers an enumerable Catch that skips failing elements, bit-range and
 * bit tests on byte arrays, and splitting a trailing number off a string. The CSV reader and its
 * error reporting are tested too, with CSV text read as UTF-8 through a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using QuavoRix;
using QuavoRix.CsvSupport.CsvReader;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class QuavoRixTests
    {
        /// <summary>
        /// Hex needs the 0x prefix, in either case, while decimal text may carry spaces and a sign.
        /// These fail: hex letters without the prefix, a bare prefix, empty text, null, and
        /// 0x80000000, which is one above int.MaxValue. Every failure leaves value at 0.
        /// </summary>
        [Theory]
        [InlineData("0x7DF", true, 0x7DF)]
        [InlineData("0X7df", true, 0x7DF)]
        [InlineData(" 2015 ", true, 2015)]
        [InlineData("-12", true, -12)]
        [InlineData("7DF", false, 0)]
        [InlineData("0x", false, 0)]
        [InlineData("0x80000000", false, 0)]
        [InlineData("", false, 0)]
        [InlineData(null, false, 0)]
        public void TryParseHexOrDecimal_ReadsPrefixedHexOrPlainDecimal(string text, bool parses, int expected)
        {
            Assert.Equal(parses, text.TryParseHexOrDecimal(out var value));
            Assert.Equal(expected, value);
        }

        [Fact]
        public void FromHexOrDecimalToIn32OrDefault_GivesTheDefaultForTextThatDoesNotParse()
        {
            // The default is returned when parsing fails, and a null default passes through as
            // null.
            Assert.Equal(0x22, ParsingWithDefaultValue.FromHexOrDecimalToIn32OrDefault("0x22", 1));
            Assert.Equal(1, ParsingWithDefaultValue.FromHexOrDecimalToIn32OrDefault("twenty", 1));
            Assert.Null(ParsingWithDefaultValue.FromHexOrDecimalToIn32OrDefault(null, null));
        }

        /// <summary>
        /// Sequential layout keeps the marshalled fields in their declared order. The IntPtr field
        /// makes the struct's size depend on the process's pointer width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Pair
        {
            public uint Id;
            public IntPtr Pointer;
        }

        [Fact]
        public void IntPtrTools_RoundTripsStructsArraysAndPrimitives()
        {
            var pairs = new[] { new Pair { Id = 7, Pointer = new IntPtr(0x1234) }, new Pair { Id = 9 } };
            // Every pointer from ToPtr is freed with Marshal.FreeHGlobal in the finally, so the
            // caller owns the memory returned.
            var arrayPtr = pairs.ToPtr(0);
            var valuePtr = new Pair { Id = 42 }.ToPtr();
            var bytePtr = IntPtrTools.ToPtr((byte)0xA5);
            var uintPtr = new uint[] { 1, 0xFFFFFFFF }.ToPtr(0);
            try
            {
                var back = arrayPtr.ToArray<Pair>(2);
                Assert.Equal(new uint[] { 7, 9 }, back.Select(p => p.Id));
                Assert.Equal(new IntPtr(0x1234), back[0].Pointer);
                Assert.Equal(42u, valuePtr.ToStruct<Pair>().Id);
                Assert.Equal(new byte[] { 0xA5 }, bytePtr.ToArray<byte>(1));
                Assert.Equal(new uint[] { 1, 0xFFFFFFFF }, uintPtr.ToArray<uint>(2));
            }
            finally
            {
                Marshal.FreeHGlobal(arrayPtr);
                Marshal.FreeHGlobal(valuePtr);
                Marshal.FreeHGlobal(bytePtr);
                Marshal.FreeHGlobal(uintPtr);
            }
        }

        [Fact]
        public void IntPtrTools_ToPtrLeavesZeroedRoomUpToTheMinimumCountAndNothingForNoElements()
        {
            // Two bytes with a minimum count of 4 give a four-byte block whose extra two bytes are
            // zero.
            var ptr = new byte[] { 1, 2 }.ToPtr(4);
            try
            {
                Assert.Equal(new byte[] { 1, 2, 0, 0 }, ptr.ToArray<byte>(4));
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            // With no elements and a minimum of 0, nothing is allocated and IntPtr.Zero is
            // returned. Reading zero elements from it gives an empty array, but asking for one
            // element throws ArgumentNullException.
            Assert.Equal(IntPtr.Zero, new byte[0].ToPtr(0));
            Assert.Empty(IntPtr.Zero.ToArray<byte>(0));
            Assert.Throws<ArgumentNullException>(() => IntPtr.Zero.ToArray<byte>(1));
        }

        [Fact]
        public void Catch_SkipsTheElementsThatThrowAndHandsTheirExceptionsToTheHandler()
        {
            var handled = new List<Exception>();

            // Catch sits after Select, so it sees each int.Parse failure. "x" and "" throw
            // FormatException and are passed to handled.Add, which leaves 1 and 3.
            var result = new[] { "1", "x", "3", "" }
                .Select(int.Parse)
                .Catch(handled.Add)
                .ToList();

            Assert.Equal(new[] { 1, 3 }, result);
            Assert.Equal(2, handled.Count);
            Assert.All(handled, ex => Assert.IsType<FormatException>(ex));
        }

        [Fact]
        public void ConvertBitRange_CountsBitsFromTheLeastSignificantEndAndSignExtends()
        {
            // Bit offsets count from the least significant bit of the whole value.
            // MostSignificantFirst reads 0x1234, and shifting right 4 while keeping 8 bits gives
            // 0x23. LowToHigh reads the same bytes as 0x3412.
            var bytes = new byte[] { 0x12, 0x34 };

            Assert.Equal(0x23UL, ArrayTools.ConvertBitRangeToUInt64(bytes, 4, 8, ByteOrder.MostSignificantFirst));
            Assert.Equal(0x3412UL, ArrayTools.ConvertBitRangeToUInt64(bytes, 0, 16, ByteOrder.LowToHigh));
            // The signed form sign-extends from the top bit of the range, so 0xFFFE over 16 bits
            // is -2. In 0x006E, bits 4 to 7 are 0110, giving 6, and bits 0 to 3 are 1110, giving
            // -2.
            Assert.Equal(-2L, ArrayTools.ConvertBitRangeToInt64(new byte[] { 0xFF, 0xFE }, 0, 16, ByteOrder.HighToLow));
            Assert.Equal(6L, ArrayTools.ConvertBitRangeToInt64(new byte[] { 0x00, 0x6E }, 4, 4, ByteOrder.HighToLow));
            Assert.Equal(-2L, ArrayTools.ConvertBitRangeToInt64(new byte[] { 0x00, 0x6E }, 0, 4, ByteOrder.HighToLow));
            // Offset 10 with length 8 reaches past bit 15 of a 16-bit value, so the call is
            // refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => ArrayTools.ConvertBitRangeToUInt64(bytes, 10, 8, ByteOrder.HighToLow));
        }

        [Fact]
        public void BitIsSet_NumbersTheBitsFromTheTopOfTheFirstByte()
        {
            // Bit 0 is the top bit of the first byte (0x80), and bit 15 is the lowest bit of the
            // second (0x01).
            var supportBits = new byte[] { 0x80, 0x01 };

            Assert.True(BinaryTools.BitIsSet(supportBits, 0));
            Assert.False(BinaryTools.BitIsSet(supportBits, 1));
            Assert.True(BinaryTools.BitIsSet(supportBits, 15));
        }

        [Fact]
        public void SplitFromPositiveIntegerSuffix_SplitsOffTheTrailingNumber()
        {
            // The trailing digits become a BigInteger. A string with no trailing digits keeps its
            // whole text and gives null.
            Assert.Equal(("COM", (System.Numerics.BigInteger?)12), StringTools.SplitFromPositiveIntegerSuffix("COM12"));
            Assert.Equal(("/dev/ttyUSB", (System.Numerics.BigInteger?)0), StringTools.SplitFromPositiveIntegerSuffix("/dev/ttyUSB0"));
            Assert.Equal(("port", (System.Numerics.BigInteger?)null), StringTools.SplitFromPositiveIntegerSuffix("port"));
        }

        /// <summary>
        /// Uses a comma separator and a double-quote character. The last argument set to true
        /// returns empty lines as rows, as the skipping test shows with false.
        /// </summary>
        private static CsvReader Reader(string text)
            => new CsvReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), ',', '"', true, true);

        [Fact]
        public void CsvReader_ReadsQuotedValuesWithSeparatorsLineBreaksAndDoubledQuotes()
        {
            // The header ends with CRLF and the later rows with LF. Quoted values here hold a
            // separator, doubled quotes and a line break.
            var reader = Reader("Frequency [Hz],Limit\r\n\"1,500\",\"say \"\"hi\"\"\"\n\n\"two\nlines\",3");

            Assert.True(reader.ReadLine(out var header));
            Assert.Equal(new[] { "Frequency [Hz]", "Limit" }, header.Select(v => v.Text));
            Assert.True(reader.ReadLine(out var row));
            Assert.Equal(new[] { "1,500", "say \"hi\"" }, row.Select(v => v.Text));
            // Row and column indices are zero-based, so the second value of the first data row is
            // at (1, 1).
            Assert.Equal(1, row[1].RowIndex);
            Assert.Equal(1, row[1].ColumnIndex);
            Assert.True(reader.ReadLine(out var empty));
            Assert.Equal("", Assert.Single(empty).Text);
            Assert.True(reader.ReadLine(out var multiLine));
            Assert.Equal(new[] { "two\nlines", "3" }, multiLine.Select(v => v.Text));
            // The multi-line value is on row 3, after the header, the data row and the empty row.
            Assert.Equal(3, multiLine[0].RowIndex);
            Assert.Null(reader.LastError);
            // ReadLine returns false once the input is exhausted.
            Assert.False(reader.ReadLine(out _));
        }

        [Fact]
        public void CsvReader_ReportsBadlyFormedRowsInLastError()
        {
            // The second line has characters after a closing quote, and the third opens a quote
            // that is never closed.
            var reader = Reader("a,b\n\"12\"3,4\n\"open");

            Assert.True(reader.ReadLine(out _));
            Assert.Null(reader.LastError);
            Assert.True(reader.ReadLine(out _));
            // A badly formed row still returns true. LastError then holds that row's error code
            // and row index.
            Assert.Equal(CsvDataError.CharactersAfterClosingQuote, reader.LastError.ErrorCode);
            Assert.Equal(1, reader.LastError.RowIndex);
            Assert.True(reader.ReadLine(out _));
            Assert.Equal(CsvDataError.UnterminatedQuotedValue, reader.LastError.ErrorCode);
            Assert.Equal(2, reader.LastError.RowIndex);
        }

        [Fact]
        public void CsvReader_SkipsEmptyLinesWhenAskedNotToReadThem()
        {
            var reader = new CsvReader(new MemoryStream(Encoding.UTF8.GetBytes("a\n\nb")), ',', '"', true, false);

            Assert.True(reader.ReadLine(out var first));
            Assert.True(reader.ReadLine(out var second));
            Assert.Equal("b", Assert.Single(second).Text);
            // The skipped empty line still counts, so b keeps row index 2.
            Assert.Equal(2, second[0].RowIndex);
        }
    }
}
