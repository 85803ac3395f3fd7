/*
 * Decompresses a bit-packed series of blocks, each holding raw bytes or Huffman-coded literals and
 * back-references. Inflater.Decompress drains an InflateStream into an output stream;
 * InflateStream parses each block header through a BitReader, picks the block's decoding tables,
 * and ReadBlockData decodes symbols into the caller's buffer. Every byte produced also goes into a
 * SlidingWindow, from which back-references copy earlier output by distance. The open block type,
 * pending match and end-of-block flag live in fields, so output can be pulled in chunks of any
 * size.
 */
using System;
using System.IO;

namespace Converters
{
    /// <summary>
    /// ReadDynamicTables fills only b, with each symbol's decoded code length, before handing the
    /// array to DeflateTables.s.
    /// </summary>
    internal struct HuffmanCode
    {
        public int a;
        public int b;
    }

    internal sealed class Inflater
    {
        /// <summary>
        /// Copies decompressed bytes to output in chunks of up to 81920 until Read returns 0, which
        /// happens once the last block is finished.
        /// </summary>
        public static void Decompress(Stream input, Stream output)
        {
            var buffer = new byte[81920];
            var inflateStream = new InflateStream(input);
            while (true)
            {
                int read = inflateStream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    return;
                }
                output.Write(buffer, 0, read);
            }
        }

        public sealed class InflateStream
        {
            private BitReader reader;
            private HuffmanTablePair tables;
            private bool lastBlock;
            private int storedRemaining;
            private long headerStart;
            private long position;
            private bool finished;
            /// <summary>
            /// Bytes of the current back-reference not yet copied because the caller's buffer
            /// filled; ReadBlockData finishes them first on the next call.
            /// </summary>
            private int matchLength;
            /// <summary>
            /// True after symbol 256, or for a whole stored block, so the Huffman branch yields no
            /// more bytes and Read moves to the next header.
            /// </summary>
            private bool endOfBlock;
            private SlidingWindow window = new SlidingWindow(32769);
            /// <summary>
            /// -1 means no block is open, so Read must parse a header before decoding.
            /// </summary>
            private int blockType = -1;
            private int matchDistance = -1;

            public InflateStream(Stream input)
            {
                this.reader = new BitReader(input);
            }

            /// <summary>
            /// Alternates header parsing and block decoding until count bytes are written or the
            /// stream ends, and returns the number written; a result below count means the data
            /// ended. A block may span many calls.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                if (count == 0 || this.finished)
                {
                    return 0;
                }
                int total = 0;
                while (total < count)
                {
                    // A header always sets blockType to 0 to 15, so this runs once per block; a
                    // false return marks the end of the stream.
                    while (this.blockType < 0 && !this.finished)
                    {
                        this.finished = !this.ReadBlockHeader();
                    }
                    if (this.finished)
                    {
                        break;
                    }
                    int read = this.ReadBlockData(buffer, offset + total, count - total);
                    if (read > 0)
                    {
                        total += read;
                    }
                    else
                    {
                        // Zero bytes means the block is exhausted; without this reset Read would
                        // keep asking the same block.
                        this.blockType = -1;
                    }
                }
                return total;
            }

            /// <summary>
            /// Returns false without reading once a header with the last-block bit was seen.
            /// Otherwise reads that bit and a four-bit type; types 7, 4 and 3 select stored bytes,
            /// the DeflateTables.i tables, or tables read from the stream.
            /// </summary>
            private bool ReadBlockHeader()
            {
                if (this.lastBlock)
                {
                    return false;
                }
                this.headerStart = this.reader.bitsRead;
                this.lastBlock = this.reader.ReadBits(1) > 0;
                this.blockType = this.reader.ReadBits(4);
                if (this.blockType == 7)
                {
                    // Stored data starts on a byte boundary, so the rest of the current byte is
                    // dropped before the 16-bit field that, after the XOR, gives the raw byte
                    // count.
                    this.reader.AlignToByte();
                    int length = this.reader.ReadBits(16) ^ 0x6847;
                    this.storedRemaining = length;
                    this.tables = null;
                    this.endOfBlock = true;
                }
                else if (this.blockType == 4)
                {
                    this.storedRemaining = 0;
                    this.tables = DeflateTables.i;
                    this.endOfBlock = false;
                }
                else if (this.blockType == 3)
                {
                    HuffmanCode[] literalCodes;
                    HuffmanCode[] distanceCodes;
                    this.ReadDynamicTables(this.reader, out literalCodes, out distanceCodes);
                    this.storedRemaining = 0;
                    this.tables = DeflateTables.t(literalCodes, distanceCodes);
                    this.endOfBlock = false;
                }
                this.position = this.reader.bitsRead;
                return true;
            }

            /// <summary>
            /// Writes up to count bytes of the open block and returns how many; 0 tells Read the
            /// block is done. Stored blocks copy raw bytes; coded blocks first finish a pending
            /// match, then decode symbols until count is spent or symbol 256 ends the block.
            /// </summary>
            private int ReadBlockData(byte[] buffer, int offset, int count)
            {
                int start = offset;
                if (this.blockType == 7)
                {
                    if (this.storedRemaining > 0)
                    {
                        // E.g. count 100 with 250 remaining copies 100 and leaves 150 for later
                        // calls; the bytes also enter the window so later matches can reach them.
                        int length = Math.Min(count, this.storedRemaining);
                        this.reader.ReadRawBytes(buffer, offset, length);
                        this.window.Write(buffer, offset, length);
                        this.storedRemaining -= length;
                        count -= length;
                        offset += length;
                    }
                }
                else if (!this.endOfBlock)
                {
                    if (this.matchLength > 0)
                    {
                        this.CopyMatch(buffer, ref offset, ref count);
                    }
                    if (count > 0)
                    {
                        do
                        {
                            int symbol = DecodeSymbol(this.reader, this.tables.a);
                            this.endOfBlock = symbol == 256;
                            if (this.endOfBlock)
                            {
                                break;
                            }
                            // Below 256 is a literal byte; 257 to 285 start a back-reference whose
                            // length and distance follow.
                            if (symbol < 256)
                            {
                                buffer[offset++] = (byte)symbol;
                                this.window.WriteByte((byte)symbol);
                                count -= 1;
                                continue;
                            }
                            if (symbol <= 285)
                            {
                                int length = DecodeLength(this.reader, symbol);
                                int distance = DecodeDistance(this.reader, this.tables.b);
                                // A distance outside 1 to the window size would reach history that
                                // was never kept.
                                if (distance < 1 || distance > this.window.size)
                                {
                                    throw new InvalidDataException("Invalid match distance in compressed data.");
                                }
                                this.matchDistance = distance;
                                this.matchLength = length;
                                this.CopyMatch(buffer, ref offset, ref count);
                            }
                        }
                        while (count > 0);
                    }
                }
                this.position = this.reader.bitsRead;
                return offset - start;
            }

            /// <summary>
            /// Copies min(matchLength, count) bytes from distance back in the window. If distance
            /// is shorter than the length the match overlaps itself, so the distance-long chunk
            /// repeats: distance 2 over recent bytes ab with length 5 writes ab, ab, a, giving
            /// ababa.
            /// </summary>
            private void CopyMatch(byte[] buffer, ref int offset, ref int count)
            {
                int length = Math.Min(this.matchLength, count);
                byte[] chunk = this.window.CopyRecent(this.matchDistance, Math.Min(length, this.matchDistance));
                count -= length;
                this.matchLength -= length;
                while (length > chunk.Length)
                {
                    Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                    offset += chunk.Length;
                    length -= chunk.Length;
                    this.window.Write(chunk, 0, chunk.Length);
                }
                Array.Copy(chunk, 0, buffer, offset, length);
                offset += length;
                this.window.Write(chunk, 0, length);
            }

            /// <summary>
            /// Decodes and drops up to count bytes, 1024 at a time; true if all were skipped, false
            /// if the data ended first, true at once for count 0 or less.
            /// </summary>
            public bool Skip(int count)
            {
                byte[] buffer = new byte[1024];
                int read;
                while (count > 0 && (read = this.Read(buffer, 0, Math.Min(1024, count))) > 0)
                {
                    count -= read;
                }
                return count <= 0;
            }

            public void Discard()
            {
                byte[] buffer = new byte[1024];
                do
                {
                }
                while (this.Read(buffer, 0, 1024) > 0);
            }

            /// <summary>
            /// Follows p on a 1 bit and o on a 0 bit until a node whose a is set, then returns its
            /// b; falling off the tree means a bit pattern with no code.
            /// </summary>
            private static int DecodeSymbol(BitReader reader, HuffmanNode node)
            {
                while (node != null && !node.a)
                {
                    node = reader.ReadBits(1) > 0 ? node.p : node.o;
                }
                if (node == null)
                {
                    throw new InvalidDataException("Invalid code in compressed data.");
                }
                return node.b;
            }

            /// <summary>
            /// Takes the base length and extra-bit count for the symbol from DeflateTables.w and
            /// adds the extra bits as an unsigned number, e.g. base 11 with one extra bit 1 gives
            /// 12.
            /// </summary>
            private static int DecodeLength(BitReader reader, int symbol)
            {
                int baseLength;
                int extraBits;
                DeflateTables.w(symbol, out baseLength, out extraBits);
                if (extraBits > 0)
                {
                    return baseLength + reader.ReadBits(extraBits);
                }
                return baseLength;
            }

            private static int DecodeDistance(BitReader reader, HuffmanNode tree)
            {
                int symbol = DecodeSymbol(reader, tree);
                // Checked against both arrays so a bad symbol throws instead of indexing out of
                // range.
                if (symbol < 0 || symbol >= DeflateTables.m.Length || symbol >= DeflateTables.n.Length)
                {
                    throw new InvalidDataException("Invalid distance code in compressed data.");
                }
                int baseDistance = DeflateTables.m[symbol];
                int extraBits = DeflateTables.n[symbol];
                if (extraBits > 0)
                {
                    return baseDistance + reader.ReadBits(extraBits);
                }
                return baseDistance;
            }

            /// <summary>
            /// Reads the literal count (257 plus 5 bits), distance count (1 plus 5 bits) and
            /// code-length count (4 plus 4 bits), then 3-bit lengths placed by the order in
            /// DeflateTables.j; unlisted entries of the 19 stay 0.
            /// </summary>
            private void ReadDynamicTables(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
            {
                int literalCount = reader.ReadBits(5) + 257;
                int distanceCount = reader.ReadBits(5) + 1;
                int codeLengthCount = reader.ReadBits(4) + 4;
                int[] order = DeflateTables.j;
                int[] codeLengths = new int[19];
                for (int i = 0; i < codeLengthCount; i++)
                {
                    codeLengths[order[i]] = reader.ReadBits(3);
                }
                HuffmanNode codeLengthTree = DeflateTables.u(DeflateTables.r(codeLengths));
                // Both alphabets are decoded as one run, so a repeat can cross from literal into
                // distance lengths; the run is split at literalCount.
                int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
                literalCodes = new HuffmanCode[literalCount];
                for (int i = 0; i < literalCount; i++)
                {
                    literalCodes[i].b = lengths[i];
                }
                DeflateTables.s(literalCodes);
                distanceCodes = new HuffmanCode[distanceCount];
                for (int i = 0; i < distanceCount; i++)
                {
                    distanceCodes[i].b = lengths[i + literalCount];
                }
                DeflateTables.s(distanceCodes);
            }

            /// <summary>
            /// 0 to 15 are lengths themselves; 16 repeats the previous length 3 to 6 times; 17 and
            /// 18 leave 3 to 10 and 11 to 138 zeros, relying on the new array's zeros. A run past
            /// count, or 16 at index 0, throws.
            /// </summary>
            private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
            {
                int[] lengths = new int[count];
                for (int index = 0; index < count; index++)
                {
                    int symbol = DecodeSymbol(reader, tree);
                    if (symbol < 16)
                    {
                        lengths[index] = symbol;
                    }
                    else if (symbol == 16)
                    {
                        int repeat = reader.ReadBits(2) + 3;
                        if (index == 0 || index + repeat > count)
                        {
                            throw new InvalidDataException("Invalid code length repeat in compressed data.");
                        }
                        for (int i = 0; i < repeat; i++)
                        {
                            lengths[index + i] = lengths[index - 1];
                        }
                        // Minus one because the loop adds one: at index 5 a repeat of 4 fills 5 to
                        // 8 and the next symbol lands at 9.
                        index += repeat - 1;
                    }
                    else if (symbol == 17)
                    {
                        int zeros = reader.ReadBits(3) + 3;
                        if (index + zeros > count)
                        {
                            throw new InvalidDataException("Invalid code length repeat in compressed data.");
                        }
                        index += zeros - 1;
                    }
                    else if (symbol == 18)
                    {
                        int zeros = reader.ReadBits(7) + 11;
                        if (index + zeros > count)
                        {
                            throw new InvalidDataException("Invalid code length repeat in compressed data.");
                        }
                        index += zeros - 1;
                    }
                }
                return lengths;
            }
        }

        /// <summary>
        /// Reads bits least-significant first; bitPosition is the next unread bit, bitCount the
        /// bits loaded, bitsRead every bit consumed or skipped.
        /// </summary>
        private sealed class BitReader
        {
            private uint bitBuffer;
            private int bitPosition;
            private int bitCount;
            private Stream stream;
            internal long bitsRead;

            internal BitReader(Stream stream)
            {
                this.stream = stream;
            }

            /// <summary>
            /// Loads whole bytes until count bits are available. E.g. bitCount 8, bitPosition 3,
            /// ReadBits(7): one byte loaded (bitCount 16), bits 3 to 9 returned, then bitPosition
            /// 10 triggers a shift leaving bitCount 6, bitPosition 0. Fewer than 8 loaded bits
            /// remain after each call.
            /// </summary>
            internal int ReadBits(int count)
            {
                this.bitsRead += count;
                for (int missing = count - (this.bitCount - this.bitPosition); missing > 0; missing -= 8)
                {
                    // At end of stream ReadByte returns -1 and the checked cast to uint throws
                    // OverflowException.
                    this.bitBuffer |= checked((uint)this.stream.ReadByte()) << this.bitCount;
                    this.bitCount += 8;
                }
                int value = (int)(this.bitBuffer >> this.bitPosition) & ((1 << count) - 1);
                this.bitPosition += count;
                if (this.bitCount == this.bitPosition)
                {
                    this.bitCount = this.bitPosition = 0;
                    this.bitBuffer = 0;
                    return value;
                }
                if (this.bitPosition >= 8)
                {
                    this.bitBuffer >>= this.bitPosition;
                    this.bitCount -= this.bitPosition;
                    this.bitPosition = 0;
                }
                return value;
            }

            /// <summary>
            /// The unread bits all belong to the last loaded byte, so dropping them puts the next
            /// read on a byte boundary.
            /// </summary>
            internal void AlignToByte()
            {
                if (this.bitCount != this.bitPosition)
                {
                    this.bitsRead += this.bitCount - this.bitPosition;
                }
                this.bitCount = this.bitPosition = 0;
                this.bitBuffer = 0;
            }

            /// <summary>
            /// Reads the stream directly, bypassing the bit buffer, so it must follow AlignToByte;
            /// an early end throws EndOfStreamException.
            /// </summary>
            internal void ReadRawBytes(byte[] buffer, int offset, int count)
            {
                int read = 0;
                while (read < count)
                {
                    int n = this.stream.Read(buffer, offset + read, count - read);
                    if (n <= 0)
                    {
                        throw new EndOfStreamException("Unexpected end of compressed data.");
                    }
                    read += n;
                }
                this.bitsRead += read << 3;
            }
        }

        /// <summary>
        /// Circular store of the last size bytes produced; position is where the next byte goes and
        /// wraps to 0.
        /// </summary>
        private sealed class SlidingWindow
        {
            private byte[] buffer;
            private int position;
            internal int size;
            internal long totalWritten;

            internal SlidingWindow(int size)
            {
                this.size = size;
                this.buffer = new byte[size];
            }

            internal void WriteByte(byte value)
            {
                this.buffer[this.position++] = value;
                if (this.position >= this.size)
                {
                    this.position = 0;
                }
                this.totalWritten += 1L;
            }

            /// <summary>
            /// E.g. size 10, position 8, count 5: two bytes go to 8 and 9, three to 0 to 2, and
            /// position becomes 3. When count reaches size only the last size bytes are kept, from
            /// index 0.
            /// </summary>
            internal void Write(byte[] data, int offset, int count)
            {
                this.totalWritten += count;
                if (count >= this.size)
                {
                    Array.Copy(data, offset + count - this.size, this.buffer, 0, this.size);
                    this.position = 0;
                    return;
                }
                if (this.position + count > this.size)
                {
                    int firstPart = this.size - this.position;
                    int secondPart = this.position + count - this.size;
                    Array.Copy(data, offset, this.buffer, this.position, firstPart);
                    Array.Copy(data, offset + firstPart, this.buffer, 0, secondPart);
                    this.position = secondPart;
                    return;
                }
                Array.Copy(data, offset, this.buffer, this.position, count);
                this.position += count;
                if (this.position == this.size)
                {
                    this.position = 0;
                }
            }

            /// <summary>
            /// Returns length bytes starting distance before position; its one caller keeps length
            /// at most distance. E.g. size 10, position 3, distance 5, length 4: wrapped is 2, so
            /// bytes 8 and 9 come first, then 0 and 1.
            /// </summary>
            internal byte[] CopyRecent(int distance, int length)
            {
                byte[] result = new byte[length];
                if (this.position >= distance)
                {
                    Array.Copy(this.buffer, this.position - distance, result, 0, length);
                    return result;
                }
                int wrapped = distance - this.position;
                if (wrapped < length)
                {
                    Array.Copy(this.buffer, this.size - wrapped, result, 0, wrapped);
                    Array.Copy(this.buffer, 0, result, wrapped, length - wrapped);
                }
                else
                {
                    Array.Copy(this.buffer, this.size - wrapped, result, 0, length);
                }
                return result;
            }
        }
    }
}
