namespace Compression.Deflate
{
    [System.Obsolete]
    internal sealed class Deflater
    {

        /// <summary>
        /// Writes compressed data to another stream.
        /// </summary>
        public sealed class DeflateOutputStream : System.IO.Stream, System.IDisposable
        {
            /// <summary>
            /// The underlying stream.
            /// </summary>
            private System.IO.Stream baseStream;

            /// <summary>
            /// If this is true, the underlying stream stays open
            /// when this stream is disposed.
            /// </summary>
            private bool leaveOpen;

            /// <summary>
            /// True while the stream is open.
            /// </summary>
            private bool isOpen;

            /// <summary>
            /// The block encoder.
            /// </summary>
            private BlockEncoder encoder;

            /// <summary>
            /// Some data is buffered until 8k before we send it to
            /// the encoder.
            /// </summary>
            private byte[] pendingData;

            /// <summary>
            /// Next place to write in the buffer.
            /// </summary>
            private int pendingCount;

            /// <summary>
            /// Gets the underlying stream.
            /// </summary>
            public System.IO.Stream BaseStream
            {
                get
                {
                    return this.baseStream;
                }
            }

            /// <summary>
            /// Construct a new output stream that disposes the underlying stream.
            /// </summary>
            public DeflateOutputStream(System.IO.Stream stream) :
                this(stream, false)
            {
            }

            /// <summary>
            /// Construct a new output stream.
            /// </summary>
            public DeflateOutputStream(System.IO.Stream stream, bool leaveOpen)
            {
                this.baseStream = stream;
                this.leaveOpen = leaveOpen;
                this.isOpen = true;
                this.pendingData = new byte[8192];
                this.encoder = new BlockEncoder(stream);
            }

            /// <summary>
            /// This stream does not support seeking.
            /// </summary>
            public override bool CanSeek
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// This stream does not support reading.
            /// </summary>
            public override bool CanRead
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// This stream does support writing.
            /// </summary>
            public override bool CanWrite
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// The length is not tracked and is always 0.
            /// </summary>
            public override long Length
            {
                get
                {
                    return 0;
                }
            }

            /// <summary>
            /// The position is not tracked and is always 0.
            /// </summary>
            public override long Position
            {
                get
                {
                    return 0;
                }
                set
                {
                }
            }

            /// <summary>
            /// Seeks are not supported.
            /// </summary>
            public override long Seek(long offset, System.IO.SeekOrigin origin)
            {
                return 0;
            }

            /// <summary>
            /// Can't set the length.
            /// </summary>
            public override void SetLength(long value)
            {
            }

            /// <summary>
            /// Throws an exception if we were closed.
            /// </summary>
            private void ThrowIfClosed()
            {
                if (!this.isOpen)
                {
                    throw new System.InvalidOperationException("Stream is closed.");
                }
            }

            /// <summary>
            /// Reading isn't supported.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                return 0;
            }

            /// <summary>
            /// Write data to the compressed stream.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                this.ThrowIfClosed();
                // Buffered bytes go out first whenever the new data would overflow the 8192-byte
                // buffer, so output keeps the order of the writes.
                if ((this.pendingCount + count) > 8192)
                {
                    this.FlushPending();
                }

                // if I am given a lot of data, then just send it right away in 32k blocks.
                if (count >= 8192)
                {
                    int written = 0;
                    while ((count - written) > 32768)
                    {
                        this.encoder.WriteBlock(buffer, (offset + written), 32768, false);
                        written += 32768;
                    }

                    this.encoder.WriteBlock(buffer, (offset + written), (count - written), false);
                }
                else
                {
                    // buffer it.
                    System.Array.Copy(buffer, offset, this.pendingData, this.pendingCount, count);
                    this.pendingCount += count;
                    // A buffer that fills exactly is flushed at once, so the next small write
                    // starts from empty.
                    if (this.pendingCount == 8192)
                    {
                        // We have 8k bytes now, so write it out.
                        this.FlushPending();
                    }
                }
            }

            /// <summary>
            /// Writes out whatever we have buffered.
            /// </summary>
            private void FlushPending()
            {
                if (this.pendingCount > 0)
                {
                    this.encoder.WriteBlock(this.pendingData, 0, this.pendingCount, false);
                    this.pendingCount = 0;
                }
            }

            /// <summary>
            /// Flush all buffered input and output.
            /// </summary>
            public override void Flush()
            {
                this.ThrowIfClosed();
                if (this.pendingCount > 0)
                {
                    this.FlushPending();
                }

                // Flush closes with an empty non-final stored block, which leaves the output byte
                // aligned before the base stream is flushed.
                this.encoder.FlushBlock(true, false);
                this.BaseStream.Flush();
            }

            /// <summary>
            /// Finish writing data to the stream.
            /// </summary>
            private void Finish()
            {
                // The remaining data, if any, forms the final block; otherwise an empty final
                // block with fixed codes ends the output.
                if (this.pendingCount > 0)
                {
                    this.encoder.WriteBlock(this.pendingData, 0, this.pendingCount, true);
                }
                else
                {
                    this.encoder.FlushBlock(false, true);
                }
            }

            /// <summary>
            /// Close the stream.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (this.isOpen)
                {
                    this.Finish();
                    // The encoder and buffer are dropped, so any write after dispose fails at
                    // ThrowIfClosed.
                    this.encoder = null;
                    this.pendingData = null;
                    if (!this.leaveOpen)
                    {
                        this.baseStream.Dispose();
                        this.baseStream = null;
                    }

                    this.isOpen = false;
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Encodes data into blocks.
        /// </summary>
        public sealed class BlockEncoder
        {
            /// <summary>
            /// Underlying stream.
            /// </summary>
            private System.IO.Stream output;

            /// <summary>
            /// Bit level writer over the underlying stream.
            /// </summary>
            private BitWriter bitWriter;

            /// <summary>
            /// Finds repeated runs in the input.
            /// </summary>
            private MatchFinder matchFinder;

            private static int blockTypeBits;

            private static int storedLengthMask;

            private static int storedBlockType;

            private static int staticBlockType;

            private static int dynamicBlockType;

            /// <summary>
            /// Access to the underlying stream.
            /// </summary>
            public System.IO.Stream Output
            {
                get
                {
                    return this.output;
                }
            }

            /// <summary>
            /// Number of bits used to write the block type.
            /// </summary>
            public static int BlockTypeBits
            {
                get
                {
                    // -1 marks an unset value, in which case the built-in default is used; the
                    // static constructor sets all five to -1.
                    return blockTypeBits == -1 ? 4 : blockTypeBits;
                }

                set
                {
                    blockTypeBits = value;
                }
            }

            /// <summary>
            /// Xor mask for the stored block length field.
            /// </summary>
            public static int StoredLengthMask
            {
                get
                {
                    return storedLengthMask == -1 ? 21526 : storedLengthMask;
                }

                set
                {
                    storedLengthMask = value;
                }
            }

            /// <summary>
            /// Block type written for stored blocks.
            /// </summary>
            public static int StoredBlockType
            {
                get
                {
                    return storedBlockType == -1 ? 7 : storedBlockType;
                }

                set
                {
                    storedBlockType = value;
                }
            }

            /// <summary>
            /// Block type written for blocks using the fixed codes.
            /// </summary>
            public static int StaticBlockType
            {
                get
                {
                    return staticBlockType == -1 ? 4 : staticBlockType;
                }

                set
                {
                    staticBlockType = value;
                }
            }

            /// <summary>
            /// Block type written for blocks using dynamic codes.
            /// </summary>
            public static int DynamicBlockType
            {
                get
                {
                    return dynamicBlockType == -1 ? 9 : dynamicBlockType;
                }

                set
                {
                    dynamicBlockType = value;
                }
            }

            static BlockEncoder()
            {
                blockTypeBits = -1;
                storedLengthMask = -1;
                storedBlockType = -1;
                staticBlockType = -1;
                dynamicBlockType = -1;
            }

            /// <summary>
            /// Construct a new block encoder.
            /// </summary>
            public BlockEncoder(System.IO.Stream stream)
            {
                this.output = stream;
                this.bitWriter = new BitWriter(stream);
                this.matchFinder = new MatchFinder();
            }

            /// <summary>
            /// Count the symbol frequencies for the two trees.
            /// </summary>
            internal void BuildTrees(SymbolBuffer symbols, out int[] literalCounts, out int[] distanceCounts, out int extraBits)
            {
                literalCounts = new int[286];
                distanceCounts = new int[30];
                extraBits = 0;

                int symbolIndex = 0;
                int extraIndex = 0;
                while (symbolIndex < symbols.literalLengthSymbols.Count)
                {
                    ushort symbol = (ushort)symbols.literalLengthSymbols[symbolIndex];

                    // Values 0 to 255 are bytes and 256 ends the block, each taking one entry;
                    // larger values are length symbols that start a four-entry match.
                    if (symbol <= 256)
                    {
                        literalCounts[symbol]++;
                        symbolIndex++;
                        continue;
                    }

                    // a match takes four entries: length code, length extra, distance code, distance extra.
                    literalCounts[symbol]++;
                    // The distance symbol is the third of the four match entries, after the length
                    // symbol and its extra value.
                    distanceCounts[(ushort)symbols.literalLengthSymbols[symbolIndex + 2]]++;
                    symbolIndex += 4;
                    // extraBits adds the length and distance extra bit counts, the bits written
                    // outside either tree.
                    extraBits = extraBits + (symbols.distanceSymbols[extraIndex] + symbols.distanceSymbols[extraIndex + 1]);
                    extraIndex += 2;
                }
            }

            /// <summary>
            /// Close the current output, either with an empty stored block or an end of block code.
            /// </summary>
            public void FlushBlock(bool writeStored, bool isFinal)
            {
                this.bitWriter.WriteBit(isFinal);

                if (writeStored)
                {
                    // write out an empty stored block.
                    this.bitWriter.WriteBits(StoredBlockType, BlockTypeBits);
                    // An empty stored block aligns to a byte and writes a 16-bit length of 0,
                    // xored with StoredLengthMask like every stored block's length.
                    this.bitWriter.AlignToByte();
                    this.bitWriter.WriteBits((ushort)(0 ^ StoredLengthMask), 16);
                }
                else
                {
                    // just close the block.
                    this.bitWriter.WriteBits(StaticBlockType, BlockTypeBits);
                    // The non-stored path writes only the end-of-block code, so it closes an empty
                    // fixed-code block.
                    HuffmanCode endCode = HuffmanTables.FixedLiteralCodes[256];
                    this.bitWriter.WriteCode(endCode.Code, endCode.Length);
                }

                // A final block is padded to a whole byte so every bit reaches the stream.
                if (isFinal)
                {
                    this.bitWriter.AlignToByte();
                }
            }

            /// <summary>
            /// Write the data as a stored block.
            /// </summary>
            public void WriteStoredBlock(byte[] data, int offset, int count, bool isFinal)
            {
                this.bitWriter.WriteBit(isFinal);
                this.bitWriter.WriteBits(StoredBlockType, BlockTypeBits);
                this.bitWriter.AlignToByte();
                int storedLength = count ^ StoredLengthMask;
                // The cast keeps the low 16 bits of the masked length.
                this.bitWriter.WriteBits((ushort)storedLength, 16);
                this.WriteRaw(data, offset, count);
            }

            /// <summary>
            /// Compress a block.
            /// </summary>
            public void WriteBlock(byte[] data, int offset, int count, bool isFinal)
            {
                SymbolBuffer symbols = this.matchFinder.FindMatches(data, offset, count);
                symbols.EndBlock();

                // build the two trees.
                int[] literalCounts;
                int[] distanceCounts;
                int extraBits;
                this.BuildTrees(symbols, out literalCounts, out distanceCounts, out extraBits);
                int[] literalLengths = HuffmanTables.BuildCodeLengths(literalCounts);
                int[] distanceLengths = HuffmanTables.BuildCodeLengths(distanceCounts);

                // size of a stored block including the padding up to the next byte.
                int storedCost = (4 + count) * 8;
                // The adjustment subtracts the 3 bits for the final flag and a 2-bit block type
                // from the bits free in the current byte; with fewer than 3 free, the header
                // spills into the next byte.
                if (this.bitWriter.FreeBits >= 3)
                {
                    storedCost += this.bitWriter.FreeBits - 3;
                }
                else
                {
                    storedCost += 5 + this.bitWriter.FreeBits;
                }

                int dynamicCost = HuffmanTables.GetBitCount(literalLengths, literalCounts) + HuffmanTables.GetBitCount(distanceLengths, distanceCounts) + extraBits;
                // Fixed and dynamic costs share the same extra bits, which do not depend on the
                // codes.
                int staticCost = HuffmanTables.GetFixedBitCount(literalLengths, distanceLengths) + extraBits;
                // The dynamic header is costed only when the dynamic symbols alone beat both other
                // choices, since the header can only make dynamic dearer.
                bool skipDynamic = staticCost <= dynamicCost || storedCost <= dynamicCost;

                if (!skipDynamic)
                {
                    int dynamicTotal = dynamicCost + this.GetDynamicHeaderLength(literalLengths, distanceLengths);
                    skipDynamic = staticCost <= dynamicTotal || storedCost <= dynamicTotal;
                }

                bool storedIsSmaller = storedCost < staticCost;
                // The final flag is written before the block type in every block form.
                this.bitWriter.WriteBit(isFinal);

                // The stored form is chosen only when dynamic lost and stored is strictly smaller
                // than fixed codes; a tie goes to fixed codes.
                if (storedIsSmaller & skipDynamic)
                {
                    this.bitWriter.WriteBits(StoredBlockType, BlockTypeBits);
                    this.bitWriter.AlignToByte();
                    // The stored length is xored with StoredLengthMask before it is written in 16
                    // bits.
                    int storedLength = count ^ StoredLengthMask;
                    this.bitWriter.WriteBits(storedLength, 16);
                    // The 16-bit length leaves the writer aligned, so this second align writes
                    // nothing.
                    this.bitWriter.AlignToByte();
                    this.WriteRaw(data, offset, count);
                }
                else
                {
                    HuffmanCode[] literalCodes;
                    HuffmanCode[] distanceCodes;
                    if (skipDynamic)
                    {
                        this.bitWriter.WriteBits(StaticBlockType, BlockTypeBits);
                        literalCodes = HuffmanTables.FixedLiteralCodes;
                        distanceCodes = HuffmanTables.FixedDistanceCodes;
                    }
                    else
                    {
                        this.bitWriter.WriteBits(DynamicBlockType, BlockTypeBits);
                        this.WriteDynamicHeader(literalLengths, distanceLengths);
                        literalCodes = HuffmanTables.BuildCodes(literalLengths);
                        distanceCodes = HuffmanTables.BuildCodes(distanceLengths);
                    }

                    this.WriteSymbols(symbols, literalCodes, distanceCodes);
                }

                if (isFinal)
                {
                    this.bitWriter.AlignToByte();
                }
            }

            /// <summary>
            /// Start over with a new match finder.
            /// </summary>
            public void Reset()
            {
                this.matchFinder = new MatchFinder();
            }

            /// <summary>
            /// Output the symbols of the block.
            /// </summary>
            private void WriteSymbols(SymbolBuffer symbols, HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
            {
                int symbolIndex = 0;
                int extraIndex = 0;

                while (symbolIndex < symbols.literalLengthSymbols.Count)
                {
                    int symbol = (ushort)symbols.literalLengthSymbols[symbolIndex];

                    // raw byte.
                    if (symbol <= 256)
                    {
                        HuffmanCode literal = literalCodes[symbol];
                        this.bitWriter.WriteCode(literal.Code, literal.Length);
                        symbolIndex++;
                        continue;
                    }

                    // Output the length.
                    HuffmanCode code = literalCodes[symbol];
                    this.bitWriter.WriteCode(code.Code, code.Length);

                    // Extra values are written only when their bit count is positive; the bit
                    // counts come from distanceSymbols in the order they were added.
                    if (symbols.distanceSymbols[extraIndex] > 0)
                    {
                        this.bitWriter.WriteBits((ushort)symbols.literalLengthSymbols[symbolIndex + 1], symbols.distanceSymbols[extraIndex]);
                    }

                    // After the length symbol and its extra value the index moves to the distance
                    // symbol.
                    symbolIndex += 2;
                    extraIndex++;

                    // Output the distance.
                    code = distanceCodes[(ushort)symbols.literalLengthSymbols[symbolIndex]];
                    this.bitWriter.WriteCode(code.Code, code.Length);

                    if (symbols.distanceSymbols[extraIndex] > 0)
                    {
                        this.bitWriter.WriteBits((ushort)symbols.literalLengthSymbols[symbolIndex + 1], symbols.distanceSymbols[extraIndex]);
                    }

                    symbolIndex += 2;
                    extraIndex++;
                }
            }

            /// <summary>
            /// Output bytes.
            /// </summary>
            private void WriteRaw(byte[] data, int offset, int count)
            {
                this.Output.Write(data, offset, count);
            }

            /// <summary>
            /// Outputs the header for a dynamic block.
            /// </summary>
            private void WriteDynamicHeader(int[] literalLengths, int[] distanceLengths)
            {
                int[] codeLengthCounts = new int[19];

                int literalCount = 286;
                // At least 257 literal lengths are kept so the end-of-block symbol 256 is always
                // listed; trailing zeros beyond it are trimmed.
                while (literalCount > 257 && literalLengths[literalCount - 1] == 0)
                {
                    literalCount--;
                }

                int distanceCount = 30;
                // At least one distance length is kept even when no match was found.
                while (distanceCount > 1 && distanceLengths[distanceCount - 1] == 0)
                {
                    distanceCount--;
                }

                int[] combined = new int[literalCount + distanceCount];

                // combine them all
                System.Array.Copy(literalLengths, 0, combined, 0, literalCount);
                System.Array.Copy(distanceLengths, 0, combined, literalCount, distanceCount);

                int[] encoded = HuffmanTables.RunLengthEncode(combined, 0, combined.Length);

                for (int index = 0; index < encoded.Length; index++)
                {
                    // Run-length codes 16 and above are followed by their repeat value, which is
                    // skipped and not counted as a symbol.
                    codeLengthCounts[encoded[index]]++;

                    // repeat codes are followed by their repeat value.
                    if (encoded[index] >= 16)
                    {
                        index++;
                    }
                }

                // Code length codes are limited to 7 bits because each length is written in a
                // 3-bit field below.
                int[] codeLengthLengths = HuffmanTables.BuildCodeLengths(codeLengthCounts, 7);
                int[] order = HuffmanTables.CodeLengthOrder;

                int codeLengthCount = 19;
                // At least 4 code length codes are always written; trailing zeros in the listed
                // order are dropped.
                while (codeLengthCount > 4 && codeLengthLengths[order[codeLengthCount - 1]] == 0)
                {
                    codeLengthCount--;
                }

                HuffmanCode[] codeLengthCodes = HuffmanTables.BuildCodes(codeLengthLengths);

                // number of values - 257
                this.bitWriter.WriteBits(literalCount - 257, 5);

                // number of distances - 1
                this.bitWriter.WriteBits(distanceCount - 1, 5);

                // number of code length codes - 4
                this.bitWriter.WriteBits(codeLengthCount - 4, 4);

                // output the bit list.
                for (int index = 0; index < codeLengthCount; index++)
                {
                    this.bitWriter.WriteBits(codeLengthLengths[order[index]], 3);
                }

                // output the data.
                for (int index = 0; index < encoded.Length; index++)
                {
                    int value = encoded[index];
                    HuffmanCode code = codeLengthCodes[value];
                    this.bitWriter.WriteCode(code.Code, code.Length);

                    if (value < 16)
                    {
                        continue;
                    }

                    index++;
                    // The repeat value follows its code, in the number of bits GetExtraBitCount
                    // gives for that code.
                    this.bitWriter.WriteBits(encoded[index], HuffmanTables.GetExtraBitCount(value));
                }
            }

            /// <summary>
            /// Get the length of the header of a dynamic block.
            /// </summary>
            private int GetDynamicHeaderLength(int[] literalLengths, int[] distanceLengths)
            {
                int[] codeLengthCounts = new int[19];
                int extraBits = 0;

                int literalCount = 286;
                while (literalCount > 257 && literalLengths[literalCount - 1] == 0)
                {
                    literalCount--;
                }

                // Literal and distance lengths are run-length encoded apart here, while
                // WriteDynamicHeader encodes them joined, so runs crossing the boundary are
                // counted differently.
                int[] encodedLiterals = HuffmanTables.RunLengthEncode(literalLengths, 0, literalCount);

                for (int index = 0; index < encodedLiterals.Length; index++)
                {
                    codeLengthCounts[encodedLiterals[index]]++;

                    // repeat codes carry extra bits.
                    if (encodedLiterals[index] >= 16)
                    {
                        extraBits += HuffmanTables.GetExtraBitCount(encodedLiterals[index]);
                        index++;
                    }
                }

                int distanceCount = 30;
                while (distanceCount > 1 && distanceLengths[distanceCount - 1] == 0)
                {
                    distanceCount--;
                }

                int[] encodedDistances = HuffmanTables.RunLengthEncode(distanceLengths, 0, distanceCount);

                for (int index = 0; index < encodedDistances.Length; index++)
                {
                    codeLengthCounts[encodedDistances[index]]++;

                    // repeat codes carry extra bits.
                    if (encodedDistances[index] >= 16)
                    {
                        extraBits += HuffmanTables.GetExtraBitCount(encodedDistances[index]);
                        index++;
                    }
                }

                // The limit of 7 given in WriteDynamicHeader is not passed here.
                int[] codeLengthLengths = HuffmanTables.BuildCodeLengths(codeLengthCounts);
                int codeLengthBits = HuffmanTables.GetBitCount(codeLengthCounts, codeLengthLengths);
                int[] order = HuffmanTables.CodeLengthOrder;

                int codeLengthCount = 19;
                while (codeLengthCount > 4 && codeLengthLengths[order[codeLengthCount - 1]] == 0)
                {
                    codeLengthCount--;
                }

                int storedCodeLengthCount = codeLengthCount - 4;

                // 14 bits for the three counts, 3 bits per code length code.
                return 14 + ((storedCodeLengthCount + 4) * 3) + codeLengthBits + extraBits;
            }
        }

        /// <summary>
        /// Limits used by the match search.
        /// </summary>
        private sealed class CompressionSettings
        {
            /// <summary>
            /// The settings used by default.
            /// </summary>
            public static readonly CompressionSettings Default;

            /// <summary>
            /// Match length from which the search is shortened.
            /// </summary>
            public int ShortMatchLength;

            /// <summary>
            /// Match length below which a longer match at the next position is tried.
            /// </summary>
            public int GoodMatchLength;

            /// <summary>
            /// Match length at which the search stops; 0 disables matching.
            /// </summary>
            public int MaxChainLength;

            /// <summary>
            /// Number of candidates searched for a match.
            /// </summary>
            public int NiceMatchLength;

            static CompressionSettings()
            {
                Default = new CompressionSettings
                {
                    ShortMatchLength = 8,
                    GoodMatchLength = 32,
                    MaxChainLength = 128,
                    NiceMatchLength = 256
                };
            }
        }

        /// <summary>
        /// A sliding window search for repeated runs.
        /// </summary>
        private sealed class MatchFinder
        {
            /// <summary>
            /// The data window.
            /// </summary>
            private SlidingWindow input;

            /// <summary>
            /// The data search helper.
            /// </summary>
            private HashChain hashChain;

            /// <summary>
            /// The search limits.
            /// </summary>
            private CompressionSettings settings;

            /// <summary>
            /// Position up to which the window has been processed.
            /// </summary>
            private int processed;

            /// <summary>
            /// Access to the configuration currently in use.
            /// </summary>
            internal CompressionSettings Settings
            {
                get
                {
                    return this.settings;
                }
            }

            /// <summary>
            /// Create a new match finder.
            /// </summary>
            internal MatchFinder() :
                this(CompressionSettings.Default)
            {
            }

            /// <summary>
            /// Create a new match finder.
            /// </summary>
            internal MatchFinder(CompressionSettings settings)
            {
                this.settings = settings;
                this.hashChain = new HashChain(32768);
                this.input = new SlidingWindow(65536);

                this.processed = 0;
            }

            /// <summary>
            /// Add given data to the window.
            /// </summary>
            public void AppendInput(byte[] data, int offset, int count)
            {
                // Shares the window slide with FindMatches but does not hash or encode the
                // appended data.
                if ((this.input.Count + count) > this.input.Size)
                {
                    // slide the window because the data added would walk off the
                    // end of the buffer.
                    int shift = this.input.Count - 32768;
                    this.input.Shift(shift);
                    if (this.processed < shift)
                    {
                        this.hashChain.Skip(shift - this.processed);
                        this.processed = 0;
                    }
                    else
                    {
                        this.processed -= shift;
                    }
                }

                this.input.Append(data, offset, count);
            }

            /// <summary>
            /// Add the data to the window and turn it into symbols.
            /// </summary>
            public SymbolBuffer FindMatches(byte[] data, int offset, int count)
            {
                SymbolBuffer symbols;

                // slide the window because the data added would walk off the
                // end of the buffer.
                if ((this.input.Count + count) > this.input.Size)
                {
                    // After a slide the newest 32768 bytes stay in the window, the same length as
                    // the hash history.
                    int shift = this.input.Count - 32768;
                    this.input.Shift(shift);

                    // When processed is behind the shift, the positions that will never be
                    // inserted are stepped over so the hash position stays aligned with the window
                    // contents.
                    if (this.processed < shift)
                    {
                        this.hashChain.Skip(shift - this.processed);
                        this.processed = 0;
                    }
                    else
                    {
                        this.processed -= shift;
                    }
                }

                // add the data not yet hashed to the history helper.
                int start = this.input.Count;
                this.input.Append(data, offset, count);
                // Bytes left uninserted at the tail of the previous block are inserted before
                // searching the new data, so they can be matched against.
                if (this.processed < start)
                {
                    this.hashChain.InsertRange(this.input.Buffer, this.processed, start - this.processed);
                }

                // A MaxChainLength of 0 turns matching off and every byte goes out as a literal.
                if (this.Settings.MaxChainLength > 0)
                {
                    // need to do matches, so use the history.
                    symbols = this.EncodeWithMatches(this.hashChain, this.input.Buffer, start, count, out this.processed);
                }
                else
                {
                    // just raw write all the data.
                    symbols = this.EncodeLiterals(this.input.Buffer, start, count);
                }

                return symbols;
            }

            /// <summary>
            /// Write the data as literals only.
            /// </summary>
            private SymbolBuffer EncodeLiterals(byte[] data, int start, int count)
            {
                SymbolBuffer symbols = new SymbolBuffer();
                // The loop reads from index 0 of the buffer rather than from start.
                for (int index = 0; index < count; index++)
                {
                    symbols.AddLiteral(data[index]);
                }

                return symbols;
            }

            /// <summary>
            /// Turn the input data into literals and matches, updating the history as it goes.
            /// </summary>
            private SymbolBuffer EncodeWithMatches(HashChain chain, byte[] data, int start, int count, out int processedTo)
            {
                SymbolBuffer symbols = new SymbolBuffer();
                object pending = null;
                int index = 0;

                // The hash reads three bytes, so the last two bytes of a block are never looked up
                // and always go out as literals.
                while (index < count - 2)
                {
                    // search the prefix history.
                    HashChain.MatchCursor cursor = chain.FindCandidate(data, start + index);

                    if (cursor != null)
                    {
                        object found;
                        if (pending != null)
                        {
                            // A match found one byte ahead in the previous iteration is reused
                            // here instead of searching again.
                            found = pending;
                            pending = null;
                        }
                        else
                        {
                            found = this.FindLongestMatch(data, start, count, index, cursor, 3);
                        }

                        Match match = (Match)found;
                        bool useMatch = match.Length2 >= 3;

                        // check for a better match at the next position.
                        if (useMatch && index < count - 3 && match.Length2 < this.settings.GoodMatchLength)
                        {
                            HashChain.MatchCursor nextCursor = chain.FindCandidate(data, start + index + 1);
                            if (nextCursor != null)
                            {
                                // The next search asks for at least one byte more than the current
                                // match, so only a strictly longer run replaces it.
                                Match next = this.FindLongestMatch(data, start, count, index + 1, nextCursor, match.Length2 + 1);
                                if (next.Length2 > match.Length2)
                                {
                                    pending = next;
                                    useMatch = false;
                                }
                            }
                        }

                        if (useMatch)
                        {
                            // The first argument is index minus SourceOffset, the distance back
                            // from the current byte to the start of the run.
                            symbols.AddMatch(index - match.SourceOffset, match.Length2);
                            // Only the first position of a match is hashed; the other positions
                            // are stepped over with Skip, so they never become candidates.
                            chain.Insert(data, start + index);
                            index += match.Length2;

                            // move past the run.
                            chain.Skip(match.Length2 - 1);
                            continue;
                        }

                        symbols.AddLiteral(data[start + index]);
                        chain.Insert(data, start + index);
                        index++;
                        continue;
                    }

                    symbols.AddLiteral(data[start + index]);

                    // add the lookup to the prefix history.
                    chain.Insert(data, start + index);
                    index++;
                }

                // processedTo marks the first position not yet inserted in the hash chain; the
                // next FindMatches inserts the bytes from here up to the start of the new data.
                processedTo = start + index;

                // output the rest of the data, since we couldn't match it.
                for (; index < count; index++)
                {
                    symbols.AddLiteral(data[start + index]);
                }

                return symbols;
            }

            /// <summary>
            /// Walk the candidates of the cursor and find the longest run, up to 258 bytes.
            /// </summary>
            private Match FindLongestMatch(byte[] data, int start, int count, int index, HashChain.MatchCursor cursor, int minLength)
            {
                int chainLimit = this.settings.NiceMatchLength;
                int bestLength = 0;
                int bestSource = -1;
                int steps = 0;
                // The first check compares only the byte at checkIndex, so a candidate is measured
                // in full only if it agrees one byte past the current best length; a first search
                // uses minLength 3 and checks offset 2.
                int checkIndex = minLength - 1;
                int current = start + index;

                while (cursor.MoveNext())
                {
                    int length = 0;
                    // Candidate positions are relative to start, so source is negative when the
                    // candidate lies in data from an earlier block.
                    int source = index - cursor.Distance;

                    // don't run past the end of the data.
                    if (index + checkIndex >= count)
                    {
                        break;
                    }

                    int candidate = start + source;

                    // only a candidate that can beat the best run is measured.
                    if (data[candidate + checkIndex] == data[current + checkIndex])
                    {
                        // A run never exceeds 258 bytes and never reads past count bytes of the
                        // current block.
                        while (length < 258 && index + length < count && data[candidate + length] == data[current + length])
                        {
                            length++;
                        }

                        // Ties replace the best, so with equal lengths the candidate visited
                        // later, which lies farther back in the chain, is kept.
                        if (length >= bestLength)
                        {
                            bestLength = length;
                            // After a new best of length L, the next candidate must match at
                            // offset L, the first byte it would need to beat L.
                            checkIndex = length;
                            bestSource = source;

                            // MaxChainLength ends the whole search once the best run reaches it;
                            // with the default 128 a run of 128 or more stops the walk.
                            if (bestLength >= this.settings.MaxChainLength)
                            {
                                break;
                            }
                        }

                        // the run is long enough, so limit the search.
                        if (bestLength >= this.settings.ShortMatchLength)
                        {
                            // Every candidate measured once the best run reaches ShortMatchLength
                            // divides the step limit by four: with NiceMatchLength 256 the limit
                            // goes 64, 16, 4, 1, 0.
                            chainLimit >>= 2;
                        }
                    }

                    if (++steps >= chainLimit)
                    {
                        break;
                    }
                }

                return new Match
                {
                    Length2 = bestLength,
                    SourceOffset = bestSource
                };
            }

            /// <summary>
            /// The result.
            /// </summary>
            private struct Match
            {
                /// <summary>
                /// Position where the run starts.
                /// </summary>
                public int SourceOffset;

                /// <summary>
                /// Length of the run.
                /// </summary>
                public int Length2;
            }
        }

        /// <summary>
        /// Hash chains over the history of three byte prefixes.
        /// </summary>
        private sealed class HashChain
        {
            /// <summary>
            /// The history size.
            /// </summary>
            private int size;

            /// <summary>
            /// Distance from each position to the previous position with the same hash, 0 if none.
            /// </summary>
            private ushort[] chain;

            /// <summary>
            /// Last position seen for each hash, 65535 if none.
            /// </summary>
            private int[] heads;

            /// <summary>
            /// Position of the next byte to insert.
            /// </summary>
            private int position;

            /// <summary>
            /// Create a new hash chain.
            /// </summary>
            internal HashChain(int size)
            {
                this.size = size;
                this.chain = new ushort[this.size];

                this.heads = new int[256];
                for (int index = 0; index < 256; index++)
                {
                    this.heads[index] = 65535;
                }
            }

            /// <summary>
            /// Reset back to the start.
            /// </summary>
            internal void Reset()
            {
                this.position = 0;

                for (int index = 0; index < 256; index++)
                {
                    this.heads[index] = 65535;
                }
            }

            /// <summary>
            /// Lookup a value in the history.
            /// </summary>
            internal MatchCursor FindCandidate(byte[] data, int offset)
            {
                int hash = HashChain.Hash(data, offset);

                // 65535 marks a hash with no position yet.
                if (this.heads[hash] == 65535)
                {
                    return null;
                }

                // if this is out of history, then bail out.
                if (this.position - this.heads[hash] > this.size)
                {
                    return null;
                }

                // The cursor begins at the distance to the newest position with the same hash; its
                // first MoveNext yields that position without following the chain.
                return new MatchCursor(this, this.position - this.heads[hash]);
            }

            /// <summary>
            /// Associate the data at the given position.
            /// </summary>
            internal void Insert(byte[] data, int offset)
            {
                int hash = HashChain.Hash(data, offset);
                // The chain is a ring buffer of size entries, so a slot is reused after size
                // insertions.
                int slot = this.position % this.size;

                if (this.heads[hash] == 65535)
                {
                    this.chain[slot] = 0;
                }
                else if (this.position - this.heads[hash] < this.size)
                {
                    // link to the last position in this group
                    this.chain[slot] = (ushort)(this.position - this.heads[hash]);
                }
                else
                {
                    this.chain[slot] = 0;
                }

                // and update the lookup.
                this.heads[hash] = this.position;

                // the positions keep growing, so move all of them back before they get too big.
                int next = this.position + 1;
                this.position = next;
                // Once position reaches 16777216 every position is moved back by a multiple of
                // size, keeping position modulo size and thus the ring slots unchanged.
                if (next >= 16777216)
                {
                    int shift = this.position - this.size;
                    // Example with size 32768: position 16777216 gives 16777216 - 32768 =
                    // 16744448, already a multiple of 32768, so the shift is 16744448 and position
                    // becomes 32768.
                    shift -= shift % this.size;

                    for (int index = 0; index < this.heads.Length; index++)
                    {
                        if (this.heads[index] >= shift)
                        {
                            this.heads[index] -= shift;
                        }
                        else
                        {
                            // Heads older than the shift are set to 0 rather than to the 65535
                            // marker.
                            this.heads[index] = 0;
                        }
                    }

                    this.position -= shift;
                }
            }

            /// <summary>
            /// Insert a range of positions.
            /// </summary>
            internal void InsertRange(byte[] data, int offset, int count)
            {
                for (int index = 0; index < count; index++)
                {
                    this.Insert(data, offset + index);
                }
            }

            /// <summary>
            /// Move the position ahead without inserting.
            /// </summary>
            internal void Skip(int count)
            {
                // Skip advances the position without writing chain slots or heads.
                this.position += count;
            }

            /// <summary>
            /// Hash code calculation.
            /// </summary>
            private static int Hash(byte[] data, int offset)
            {
                // The hash is the sum of three bytes truncated to a byte, so it indexes the 256
                // heads; different prefixes share chains, and the byte comparison in the match
                // search tells them apart.
                return (byte)(data[offset] + data[(offset + 1)] + data[(offset + 2)]);
            }

            /// <summary>
            /// Walks the candidates of one hash chain.
            /// </summary>
            internal sealed class MatchCursor
            {
                /// <summary>
                /// Parent.
                /// </summary>
                private HashChain owner;

                /// <summary>
                /// Distance back to the current candidate.
                /// </summary>
                private int distance;

                /// <summary>
                /// 0 = not started, 1 = running, 2 = done.
                /// </summary>
                private int state;

                /// <summary>
                /// Distance back to the current candidate.
                /// </summary>
                internal int Distance
                {
                    get
                    {
                        return this.distance;
                    }
                }

                /// <summary>
                /// Construct a new cursor.
                /// </summary>
                internal MatchCursor(HashChain owner, int distance)
                {
                    this.owner = owner;
                    this.distance = distance;
                }

                /// <summary>
                /// Step to the next candidate.
                /// </summary>
                internal bool MoveNext()
                {
                    // State 0 returns true once without moving, so the first candidate is the one
                    // the cursor was built with.
                    if (this.state == 0)
                    {
                        this.state = 1;
                        return true;
                    }

                    if (this.state == 1)
                    {
                        // The chain slot for the current candidate sits at (position - distance)
                        // modulo size; a stored step of 0 ends the chain, and a total distance
                        // past size leaves the history.
                        ushort step = this.owner.chain[(this.owner.position - this.distance) % this.owner.size];
                        if (step != 0)
                        {
                            this.distance += step;
                            // A distance equal to size is still accepted; only distances strictly
                            // greater end the walk.
                            if (!(this.distance > this.owner.size))
                            {
                                return true;
                            }
                        }

                        this.state = 2;
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Hold the source window of input data for compression.
        /// </summary>
        private sealed class SlidingWindow
        {
            /// <summary>
            /// Size of the buffer.
            /// </summary>
            private int size;

            /// <summary>
            /// The buffered window.
            /// </summary>
            private byte[] buffer;

            /// <summary>
            /// Number of bytes in the window.
            /// </summary>
            private int count;

            /// <summary>
            /// Access to the current window.
            /// </summary>
            public byte[] Buffer
            {
                get
                {
                    return this.buffer;
                }
            }

            /// <summary>
            /// Buffer size used.
            /// </summary>
            public int Size
            {
                get
                {
                    return this.size;
                }
            }

            /// <summary>
            /// Access to next place to write.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.count;
                }
            }

            /// <summary>
            /// Create a new buffer to hold a window.
            /// </summary>
            public SlidingWindow(int size)
            {
                this.size = size;
                this.buffer = new byte[size];
                this.count = 0;
            }

            /// <summary>
            /// Add to the window.
            /// </summary>
            public void Append(byte[] data, int offset, int length)
            {
                // Throws if the window cannot hold length more bytes; callers slide the window
                // first.
                System.Array.Copy(data, offset, this.buffer, this.count, length);
                this.count += length;
            }

            /// <summary>
            /// Slide the window.
            /// </summary>
            public void Shift(int amount)
            {
                // Keeps the last Count - amount bytes and moves them to the front; amount must not
                // exceed Count.
                System.Array.Copy(this.buffer, amount, this.buffer, 0, this.Count - amount);
                this.count -= amount;
            }

            /// <summary>
            /// Empty the window.
            /// </summary>
            public void Clear()
            {
                this.count = 0;
            }
        }

        /// <summary>
        /// The symbols of a block, ready to be output to a
        /// bit stream.
        /// </summary>
        public sealed class SymbolBuffer
        {
            /// <summary>
            /// Number of input bytes covered.
            /// </summary>
            internal int coveredLength;

            /// <summary>
            /// The values.
            /// </summary>
            internal SymbolList literalLengthSymbols = new SymbolList();
            internal SymbolList distanceSymbols = new SymbolList();

            /// <summary>
            /// Add a literal byte.
            /// </summary>
            public void AddLiteral(byte value)
            {
                this.literalLengthSymbols.Add(value);
                this.coveredLength++;
            }

            /// <summary>
            /// Add a run of the given distance and length.
            /// </summary>
            public void AddMatch(int distance, int length)
            {
                int lengthSymbol, lengthExtra, lengthExtraBits;
                HuffmanTables.GetLengthCode(length, out lengthSymbol, out lengthExtra, out lengthExtraBits);

                int distanceSymbol, distanceExtra, distanceExtraBits;
                HuffmanTables.GetDistanceCode(distance, out distanceSymbol, out distanceExtra, out distanceExtraBits);

                // encode.
                this.literalLengthSymbols.Add((ushort)lengthSymbol);
                this.literalLengthSymbols.Add((ushort)lengthExtra);
                this.distanceSymbols.Add((byte)lengthExtraBits);

                this.literalLengthSymbols.Add((ushort)distanceSymbol);
                this.literalLengthSymbols.Add((ushort)distanceExtra);
                this.distanceSymbols.Add((byte)distanceExtraBits);

                this.coveredLength += length;
            }

            /// <summary>
            /// End the block.
            /// </summary>
            internal void EndBlock()
            {
                // Symbol 256 ends the block; it passes the symbol <= 256 test in BuildTrees and
                // WriteSymbols and is counted and written as a literal.
                this.literalLengthSymbols.Add(256);
            }
        }

        /// <summary>
        /// Output bits to the stream. The first output bit is the
        /// least significant bit of the first byte.
        /// </summary>
        private sealed class BitWriter
        {
            /// <summary>
            /// Bits which are not written yet, least significant first.
            /// </summary>
            private uint pendingBits;

            /// <summary>
            /// How many bits are pending.
            /// </summary>
            private int bitCount;

            /// <summary>
            /// The stream we are writing.
            /// </summary>
            private System.IO.Stream stream;

            /// <summary>
            /// Fetch the underlying stream.
            /// </summary>
            internal System.IO.Stream BaseStream
            {
                get
                {
                    return this.stream;
                }
            }

            /// <summary>
            /// Number of bits left unused in the current byte.
            /// </summary>
            internal int FreeBits
            {
                get
                {
                    // Bits left free in the current partial byte: 3 pending bits give (32 - 3) % 8
                    // = 5, and a byte-aligned writer gives 0.
                    return (32 - this.bitCount) % 8;
                }
            }

            /// <summary>
            /// Create a new object.
            /// </summary>
            internal BitWriter(System.IO.Stream stream)
            {
                this.stream = stream;
            }

            /// <summary>
            /// output a single bit.
            /// </summary>
            internal void WriteBit(bool value)
            {
                this.WriteBits((value != false ? 1 : 0), 1);
            }

            /// <summary>
            /// Output the given number of bits.
            /// </summary>
            internal void WriteBits(int value, int count)
            {
                // value must not be negative, or the checked cast throws; pending bits plus new
                // bits must fit in 32.
                uint bits = this.pendingBits | (checked((uint)value) << this.bitCount);
                int total = this.bitCount + count;

                // Whole bytes go out at once, low byte first, and up to 7 bits remain pending.
                for (; total >= 8; total -= 8)
                {
                    this.BaseStream.WriteByte((byte)bits);
                    bits >>= 8;
                }
                this.pendingBits = bits;
                this.bitCount = total;
            }

            /// <summary>
            /// Write a code word, most significant bit first.
            /// </summary>
            internal void WriteCode(int code, int length)
            {
                // Huffman codes go out most significant bit first, while WriteBits sends the low
                // bit first, so the code is reversed into the low length bits.
                int reversed = 0;

                // build it backwards.
                for (int index = length - 1; index >= 0; index--)
                {
                    reversed <<= 1;
                    reversed |= code & 1;
                    code >>= 1;
                }

                this.WriteBits(reversed, length);
            }

            /// <summary>
            /// Writes out the incomplete byte, if any.
            /// </summary>
            internal void AlignToByte()
            {
                if (this.bitCount > 0)
                {
                    // The partial byte is written with its unused high bits zero.
                    this.BaseStream.WriteByte((byte)this.pendingBits);
                    this.pendingBits = 0;
                    this.bitCount = 0;
                }
            }
        }
    }
}
