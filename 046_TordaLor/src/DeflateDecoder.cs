/*
 * Decompresses a bit stream of blocks into bytes on demand. Inflater.Read parses block headers and
 * bodies through BitReader, decodes literal, length and distance symbols with Huffman trees, and
 * copies back-references out of OutputWindow, a circular history of recent output. State between
 * calls lives in Inflater fields: the current block type, bytes left in a stored block and an
 * unfinished match. A caller may therefore ask for any count and resume later. CopyStream,
 * SkipBytes and Drain are loops over Read. Bad distances, codes and repeat runs raise
 * InvalidDataException, and running out of input inside a bit read raises OverflowException from
 * BitReader.
 */
using System;
using System.IO;

internal sealed class DeflateDecoder
{
    public static void CopyStream(Stream input, Stream output)
    {
        // Works in 81920-byte chunks. With a nonzero count, Read returns 0 only once the stream is
        // finished, which ends the loop.
        var buffer = new byte[81920];
        var inflater = new Inflater(input);
        while (true)
        {
            var read = inflater.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                break;
            }

            output.Write(buffer, 0, read);
        }
    }

    public sealed class Inflater
    {
        private const int DynamicBlock = 1;
        private const int StoredBlock = 3;
        private const int FixedBlock = 4;
        private const int EndOfBlock = 256;
        /// <summary>
        /// Highest symbol treated as a match length; symbols from 257 up to this value start a
        /// back-reference.
        /// </summary>
        private const int MaxLengthSymbol = 285;
        private const int StoredLengthMask = 0x7D4B;

        private readonly BitReader bitReader;
        /// <summary>
        /// Keeps the last 32769 output bytes, enough for the distance check in ReadBlock, which
        /// accepts at most 32768.
        /// </summary>
        private readonly OutputWindow window = new OutputWindow(32769);
        private HuffmanTables tables;
        private bool isFinalBlock;
        /// <summary>
        /// Bytes still to copy from the current stored block.
        /// </summary>
        private int storedRemaining;
        private long blockStartBits;
        private long lastBitPosition;
        private bool finished;
        /// <summary>
        /// A match that did not fit in the caller's buffer is kept here, with copyDistance, and
        /// resumed at the start of the next ReadBlock.
        /// </summary>
        private int copyRemaining;
        private bool blockEnded;
        /// <summary>
        /// -1 means no block is open, so Read must parse a header before decoding.
        /// </summary>
        private int blockType = -1;
        private int copyDistance = -1;

        public Inflater(Stream input)
        {
            bitReader = new BitReader(input);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
            {
                return 0;
            }

            var total = 0;
            while (total < count)
            {
                // ReadBlockHeader returns false only after the final block has been consumed,
                // which marks the decoder finished.
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }

                if (finished)
                {
                    break;
                }

                var read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // ReadBlock yields 0 once the current block is exhausted; resetting blockType
                    // makes the next pass read a new header. Example: a stored block with 10 bytes
                    // left, read with count 4, returns 4, 4, 2, then 0.
                    blockType = -1;
                }
            }

            return total;
        }

        private bool ReadBlockHeader()
        {
            // Set by the previous header; once the final block has ended, no further header is
            // read.
            if (isFinalBlock)
            {
                return false;
            }

            blockStartBits = bitReader.totalBits;
            isFinalBlock = bitReader.ReadBits(1) > 0;
            // Bits are read low-first: one final flag, then a 4-bit type compared against the
            // constants above.
            blockType = bitReader.ReadBits(4);

            if (blockType == StoredBlock)
            {
                // Stored data is byte-aligned, so the leftover bits of the current byte are
                // dropped before the 16-bit length is read.
                bitReader.AlignToByte();
                storedRemaining = bitReader.ReadBits(16) ^ StoredLengthMask;
                tables = null;
                // Setting blockEnded keeps ReadBlock from taking the Huffman path for a stored
                // block.
                blockEnded = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                // Fixed blocks share prebuilt tables, so no code description is read.
                tables = DeflateTables.FixedTables;
                blockEnded = false;
            }
            else if (blockType == DynamicBlock)
            {
                ReadDynamicLengths(bitReader, out var literalCodes, out var distanceCodes);
                storedRemaining = 0;
                tables = DeflateTables.BuildTables(literalCodes, distanceCodes);
                blockEnded = false;
            }

            lastBitPosition = bitReader.totalBits;
            return true;
        }

        /// <summary>
        /// Fills buffer from the current block and returns the number of bytes produced; 0 means
        /// the block has nothing left.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            var start = offset;
            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    // Bytes go straight from the input to the caller and are also copied into the
                    // window so later matches can reference them.
                    var chunk = Math.Min(count, storedRemaining);
                    bitReader.ReadBytes(buffer, offset, chunk);
                    window.WriteBytes(buffer, offset, chunk);
                    storedRemaining -= chunk;
                    count -= chunk;
                    offset += chunk;
                }
            }
            else if (!blockEnded)
            {
                // A match left over from the previous call is finished before any new symbol is
                // decoded.
                if (copyRemaining > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                if (count > 0)
                {
                    do
                    {
                        var symbol = DecodeSymbol(bitReader, tables.literalRoot);
                        // The end-of-block flag persists, so the next call produces nothing and
                        // returns 0.
                        blockEnded = symbol == EndOfBlock;
                        if (blockEnded)
                        {
                            break;
                        }

                        if (symbol < 256)
                        {
                            buffer[offset++] = (byte)symbol;
                            window.WriteByte((byte)symbol);
                            count -= 1;
                            continue;
                        }

                        if (symbol <= MaxLengthSymbol)
                        {
                            var length = DecodeLength(bitReader, symbol);
                            copyDistance = DecodeDistance(bitReader, tables.distanceRoot);
                            // A distance must point into data already produced and lie inside the
                            // window: at least 1, no more than bytesWritten, and under windowSize.
                            if (copyDistance <= 0 || copyDistance > window.bytesWritten || copyDistance >= window.windowSize)
                            {
                                throw new InvalidDataException("Invalid match distance in compressed data.");
                            }

                            // The full length is recorded so CopyMatch can stop at the buffer end
                            // and continue on the next call.
                            copyRemaining = length;
                            CopyMatch(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }

            lastBitPosition = bitReader.totalBits;
            return offset - start;
        }

        /// <summary>
        /// Copies up to count bytes of the pending match, moving the caller's offset and count.
        /// History is fetched once, at most copyDistance bytes long. When the match is longer than
        /// its distance, that chunk is repeated, because each written copy becomes the bytes
        /// distance back. Example: distance 2 with history "ab" and 5 bytes wanted writes "ab",
        /// "ab", then "a".
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            var remaining = Math.Min(copyRemaining, count);
            var history = window.ReadFromHistory(copyDistance, Math.Min(remaining, copyDistance));
            count -= remaining;
            copyRemaining -= remaining;

            while (remaining > history.Length)
            {
                Array.Copy(history, 0, buffer, offset, history.Length);
                offset += history.Length;
                remaining -= history.Length;
                // Every piece also enters the window, so a match resumed on the next call reads
                // the right history.
                window.WriteBytes(history, 0, history.Length);
            }

            Array.Copy(history, 0, buffer, offset, remaining);
            offset += remaining;
            window.WriteBytes(history, 0, remaining);
        }

        /// <summary>
        /// Decodes and discards count bytes, returning false if the stream finished before that
        /// many were produced.
        /// </summary>
        public bool SkipBytes(int count)
        {
            var buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }

            return count <= 0;
        }

        /// <summary>
        /// Decodes the rest of the stream and discards it until Read reports the end.
        /// </summary>
        public void Drain()
        {
            var buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks the tree one input bit per level, 1 to the right and 0 to the left, until it
        /// reaches a leaf. A missing child means the bits match no code.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.isLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.right : node.left;
            }

            if (node == null)
            {
                throw new InvalidDataException("Invalid Huffman code in compressed data.");
            }

            return node.symbol;
        }

        private static int DecodeLength(BitReader reader, int symbol)
        {
            // The base length and its extra-bit count come from DeflateTables; the extra bits are
            // added to the base as an unsigned offset.
            DeflateTables.GetLengthBase(symbol, out var baseLength, out var extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }

            return baseLength;
        }

        private static int DecodeDistance(BitReader reader, HuffmanNode root)
        {
            var symbol = DecodeSymbol(reader, root);
            // The decoded symbol indexes DistanceBase and DistanceExtraBits directly.
            var baseDistance = DeflateTables.DistanceBase[symbol];
            var extraBits = DeflateTables.DistanceExtraBits[symbol];
            if (extraBits <= 0)
            {
                return baseDistance;
            }

            return baseDistance + reader.ReadBits(extraBits);
        }

        /// <summary>
        /// Reads a dynamic block's code description: the counts, then the lengths of the
        /// code-length code, then all literal and distance lengths as one run, which is split
        /// afterward.
        /// </summary>
        private void ReadDynamicLengths(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            // Example: a 5-bit value of 29 gives 286 literal/length codes. The distance count
            // ranges from 1 to 32 and the code-length count from 4 to 19.
            var literalCount = reader.ReadBits(5) + 257;
            var distanceCount = reader.ReadBits(5) + 1;
            var codeLengthCount = reader.ReadBits(4) + 4;
            var order = DeflateTables.CodeLengthOrder;
            var codeLengthLengths = new int[19];
            for (var i = 0; i < codeLengthCount; i++)
            {
                // Lengths arrive in CodeLengthOrder's sequence; entries beyond codeLengthCount
                // stay 0, which marks them unused.
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }

            var codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengthLengths));
            // Literal and distance lengths are decoded together, so a repeat run may cross from
            // one set into the other.
            var lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new HuffmanCode[literalCount];
            for (var i = 0; i < literalCount; i++)
            {
                literalCodes[i].Length = lengths[i];
            }

            // AssignCodes derives each code from the lengths set just above.
            DeflateTables.AssignCodes(literalCodes);

            distanceCodes = new HuffmanCode[distanceCount];
            for (var i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Length = lengths[i + literalCount];
            }

            DeflateTables.AssignCodes(distanceCodes);
        }

        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            var lengths = new int[count];
            for (var i = 0; i < count; i++)
            {
                var symbol = DecodeSymbol(reader, tree);
                // Symbols 0 to 15 are taken as lengths directly.
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    // Symbol 16 repeats the previous length 3 to 6 times, so it is rejected as the
                    // first entry.
                    var repeat = reader.ReadBits(2) + 3;
                    if (i == 0 || i + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }

                    for (var j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }

                    // Minus one, because the for loop adds the last step.
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    // Symbol 17 stands for 3 to 10 zeros; the array already holds zeros, so only
                    // the index moves.
                    var zeros = reader.ReadBits(3) + 3;
                    if (i + zeros > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }

                    i += zeros - 1;
                }
                else if (symbol == 18)
                {
                    // Symbol 18 stands for 11 to 138 zeros, taken from 7 extra bits.
                    var zeros = reader.ReadBits(7) + 11;
                    if (i + zeros > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }

                    i += zeros - 1;
                }
            }

            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least-significant first from a byte stream, holding partly used bytes in a 32-bit
    /// buffer.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        /// <summary>
        /// bitPosition is the next unread bit in bitBuffer and bitCount the number of bits loaded,
        /// so bitCount - bitPosition bits are unread.
        /// </summary>
        private int bitPosition;
        private int bitCount;
        private readonly Stream stream;
        /// <summary>
        /// Running count of consumed bits, including bits skipped by alignment.
        /// </summary>
        internal long totalBits;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            totalBits += count;
            // Loads whole bytes above the loaded bits until enough are unread. At end of input,
            // ReadByte's -1 fails the checked cast with OverflowException.
            for (var needed = count - (bitCount - bitPosition); needed > 0; needed -= 8)
            {
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }

            // Example: with bitPosition 6, bitCount 8 and count 5, one byte is loaded (bitCount
            // 16). The value is the low 5 bits of bitBuffer >> 6, and bitPosition becomes 11.
            var value = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
            bitPosition += count;
            if (bitCount == bitPosition)
            {
                bitCount = bitPosition = 0;
                bitBuffer = 0u;
                return value;
            }

            // Shifting out consumed bits leaves fewer than 8 unread bits and a position under 8
            // between calls, so reads of up to 16 bits fit the 32-bit buffer.
            if (bitPosition >= 8)
            {
                bitBuffer >>= bitPosition;
                bitCount -= bitPosition;
                bitPosition = 0;
            }

            return value;
        }

        internal void AlignToByte()
        {
            // Unread bits are the tail of the last loaded byte, so dropping them leaves the stream
            // at a byte boundary; totalBits still counts them.
            if (bitCount != bitPosition)
            {
                totalBits += bitCount - bitPosition;
            }

            bitCount = bitPosition = 0;
            bitBuffer = 0u;
        }

        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            // Bypasses the bit buffer, so it must follow alignment with no bits pending; totalBits
            // grows by 8 for each byte actually read.
            var read = stream.Read(buffer, offset, count);
            totalBits += read << 3;
        }
    }

    /// <summary>
    /// Circular buffer of recent output. position is the next write slot, and bytesWritten, the
    /// total ever written, lets ReadBlock reject distances that reach before the start of output.
    /// </summary>
    private sealed class OutputWindow
    {
        private readonly byte[] buffer;
        private int position;
        internal int windowSize;
        internal long bytesWritten;

        internal OutputWindow(int size)
        {
            windowSize = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= windowSize)
            {
                position = 0;
            }

            bytesWritten++;
        }

        internal void WriteBytes(byte[] data, int offset, int count)
        {
            bytesWritten += count;
            // A write at least as large as the window replaces it with its last windowSize bytes,
            // placed from slot 0.
            if (count >= windowSize)
            {
                Array.Copy(data, offset + count - windowSize, buffer, 0, windowSize);
                position = 0;
                return;
            }

            if (position + count > windowSize)
            {
                // A write that passes the end wraps around to slot 0.
                var firstPart = windowSize - position;
                var secondPart = position + count - windowSize;
                Array.Copy(data, offset, buffer, position, firstPart);
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == windowSize)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes before position. Callers keep distance
        /// under windowSize and length no greater than distance.
        /// </summary>
        internal byte[] ReadFromHistory(int distance, int length)
        {
            var result = new byte[length];
            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, length);
                return result;
            }

            // Example: windowSize 32769, position 5, distance 10 gives wrapped 5, so a copy of
            // length 8 takes slots 32764 to 32768, then 0 to 2.
            var wrapped = distance - position;
            if (wrapped < length)
            {
                Array.Copy(buffer, windowSize - wrapped, result, 0, wrapped);
                Array.Copy(buffer, 0, result, wrapped, length - wrapped);
            }
            else
            {
                Array.Copy(buffer, windowSize - wrapped, result, 0, length);
            }

            return result;
        }
    }
}
