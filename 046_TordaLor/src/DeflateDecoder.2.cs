/*
 * Decompresses a block-structured, Huffman-coded bit stream into bytes, producing them on demand.
 * DecompressTo calls DeflateReader.Read in 81920-byte chunks until it returns zero. Read
 * alternates between parsing a block header and draining that block's data: stored blocks are
 * copied raw after byte alignment, while coded blocks decode literals and back-references through
 * a pair of Huffman trees. Every output byte also goes into a sliding window, so back-references
 * can be resolved, including matches split across Read calls. BitReader takes input
 * least-significant bit first and counts its position in bits.
 */
using System;
using System.IO;

internal sealed class DeflateDecoder
{
    public static void DecompressTo(Stream input, Stream output)
    {
        byte[] buffer = new byte[81920];
        DeflateReader reader = new DeflateReader(input);
        while (true)
        {
            int read = reader.Read(buffer, 0, buffer.Length);
            // Read returns zero only once the final block is drained, so this ends the copy.
            if (read <= 0)
            {
                return;
            }
            output.Write(buffer, 0, read);
        }
    }

    public sealed class DeflateReader
    {
        /// <summary>
        /// Block type codes are compared against the three-bit type field read in ReadBlockHeader.
        /// </summary>
        private const int StoredBlock = 6;

        private const int FixedBlock = 2;

        private const int DynamicBlock = 5;

        private BitReader bitReader;

        private TreePair trees;

        /// <summary>
        /// Set from each header's first bit; once true, the next header request reports end of
        /// stream instead of reading more input.
        /// </summary>
        private bool finalBlock;

        private int storedRemaining;

        private long blockStart;

        private long position;

        private bool endOfStream;

        /// <summary>
        /// Bytes still owed from a back-reference that did not fit in the caller's buffer;
        /// copyDistance holds its distance until a later Read finishes it.
        /// </summary>
        private int copyRemaining;

        /// <summary>
        /// True once symbol 256 is decoded; stored blocks set it at the header so ReadData skips
        /// the Huffman path for them.
        /// </summary>
        private bool endOfBlock;

        private SlidingWindow window = new SlidingWindow(32769);

        /// <summary>
        /// -1 means no block is active, so Read must parse a header before producing data.
        /// </summary>
        private int blockType = -1;

        private int copyDistance = -1;

        public DeflateReader(Stream input)
        {
            bitReader = new BitReader(input);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || endOfStream)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                // Repeats until a header is read or the final block has already been consumed.
                while (blockType < 0 && !endOfStream)
                {
                    endOfStream = !ReadBlockHeader();
                }
                if (endOfStream)
                {
                    break;
                }

                int read = ReadData(buffer, offset + total, count - total);
                // Zero means the current block is exhausted (stored bytes used up or end-of-block
                // reached), so the next pass reads a new header.
                if (read <= 0)
                {
                    blockType = -1;
                }
                else
                {
                    total += read;
                }
            }
            return total;
        }

        private bool ReadBlockHeader()
        {
            if (finalBlock)
            {
                return false;
            }

            // Positions are bit offsets taken from BitReader.
            blockStart = bitReader.Position;
            finalBlock = bitReader.ReadBits(1) > 0;
            blockType = bitReader.ReadBits(3);
            if (blockType == StoredBlock)
            {
                // After aligning, reading 16 bits leaves the bit buffer empty, which ReadRaw needs
                // because it reads the stream directly.
                bitReader.AlignToByte();
                // The 16-bit field is XORed with a fixed mask to give the stored byte count.
                int length = bitReader.ReadBits(16) ^ 0xE809;
                storedRemaining = length;
                trees = null;
                endOfBlock = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                trees = DeflateTables.FixedTrees;
                endOfBlock = false;
            }
            else if (blockType == DynamicBlock)
            {
                CodeEntry[] literalCodes;
                CodeEntry[] distanceCodes;
                ReadDynamicCodes(bitReader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                trees = DeflateTables.BuildTrees(literalCodes, distanceCodes);
                endOfBlock = false;
            }
            position = bitReader.Position;
            return true;
        }

        /// <summary>
        /// Fills up to count bytes from the current block and returns how many it wrote; a return
        /// of 0 tells Read to move on to the next block.
        /// </summary>
        private int ReadData(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    bitReader.ReadRaw(buffer, offset, length);
                    // Stored bytes go into the window too, so later blocks can refer back into
                    // them.
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!endOfBlock)
            {
                // A match left over from the previous call is finished before any new symbol is
                // decoded.
                if (copyRemaining > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }
                while (count > 0)
                {
                    int symbol = DecodeSymbol(bitReader, trees.LiteralRoot);
                    endOfBlock = symbol == 256;
                    if (endOfBlock)
                    {
                        break;
                    }

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        int length = ReadLength(bitReader, symbol);
                        int distance = ReadDistance(bitReader, trees.DistanceRoot);
                        // The distance must point inside both the window and the output written so
                        // far; for example, distance 40 after only 30 output bytes is rejected.
                        if (distance <= 0 || distance > window.Size || distance > window.TotalWritten)
                        {
                            throw new InvalidDataException("Invalid back-reference distance in compressed data.");
                        }
                        copyDistance = distance;
                        copyRemaining = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }
            position = bitReader.Position;
            return offset - start;
        }

        /// <summary>
        /// Copies as much of the pending match as fits in count, updating offset, count and
        /// copyRemaining. Overlapping matches repeat a short pattern: with distance 2 and length 5,
        /// recent is two bytes "ab", which are copied twice as "abab" and then once more in part as
        /// "a".
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(copyRemaining, count);
            byte[] recent = window.ReadRecent(copyDistance, Math.Min(length, copyDistance));
            count -= length;
            copyRemaining -= length;
            while (length > recent.Length)
            {
                Array.Copy(recent, 0, buffer, offset, recent.Length);
                offset += recent.Length;
                length -= recent.Length;
                // Each chunk goes into the window at once, so a match resumed in a later call
                // reads the continuation of the same pattern.
                window.Write(recent, 0, recent.Length);
            }
            Array.Copy(recent, 0, buffer, offset, length);
            offset += length;
            window.Write(recent, 0, length);
        }

        /// <summary>
        /// Decodes and drops count bytes; true if all were skipped, false if the stream ended
        /// first.
        /// </summary>
        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        public void DiscardAll()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root one bit per step, 1 to Right and 0 to Left, until a leaf; a missing
        /// child means the bits form no valid code.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            }
            if (node == null)
            {
                throw new InvalidDataException("Invalid Huffman code in compressed data.");
            }
            return node.Value;
        }

        /// <summary>
        /// Length symbols map to a base plus extra bits read from the stream.
        /// </summary>
        private static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int ReadDistance(BitReader reader, HuffmanNode root)
        {
            int code = DecodeSymbol(reader, root);
            int baseDistance = DeflateTables.DistanceBase[code];
            int extraBits = DeflateTables.DistanceExtraBits[code];
            if (extraBits > 0)
            {
                return baseDistance + reader.ReadBits(extraBits);
            }
            return baseDistance;
        }

        /// <summary>
        /// Header fields give the literal count (5 bits + 257), distance count (5 bits + 1) and
        /// code-length count (4 bits + 4); for example, bits 29, 0 and 14 give 286, 1 and 18.
        /// </summary>
        private void ReadDynamicCodes(BitReader reader, out CodeEntry[] literalCodes, out CodeEntry[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            // Code-length lengths arrive in the table's order; symbols beyond codeLengthCount stay
            // 0 and get no code.
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }

            HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengthLengths));
            // Literal and distance lengths form one sequence, which is split at literalCount
            // below.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new CodeEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].Length = lengths[i];
            }
            DeflateTables.AssignCodes(literalCodes);

            distanceCodes = new CodeEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Length = lengths[i + literalCount];
            }
            DeflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Symbols 0–15 are literal lengths, 16 repeats the previous length 3–6 times, and 17 and
        /// 18 give zero runs of 3–10 and 11–138.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int total)
        {
            int[] lengths = new int[total];
            for (int index = 0; index < total; index++)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    // Example: two extra bits of 2 give repeat 5; at index 10 this copies
                    // lengths[9] into 10–14, and index then moves on to 15.
                    int repeat = reader.ReadBits(2) + 3;
                    if (index == 0 || index + repeat > total)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }
                    for (int i = 0; i < repeat; i++)
                    {
                        lengths[index + i] = lengths[index - 1];
                    }
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    if (index + zeros > total)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    }
                    // Zero runs only advance the index because the array starts zeroed; the -1
                    // offsets the loop's own increment.
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    if (index + zeros > total)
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
    /// Reads bits least-significant first from a byte stream, buffering just enough whole bytes for
    /// each request.
    /// </summary>
    private sealed class BitReader
    {
        private uint buffer;

        private int bitIndex;

        private int bitCount;

        private Stream stream;

        internal long Position;

        internal BitReader(Stream input)
        {
            stream = input;
        }

        /// <summary>
        /// Trace from empty: ReadBits(3) loads one byte (bitCount 8) and returns bits 0–2, leaving
        /// bitIndex at 3; ReadBits(7) then needs 2 more bits, loads a byte at shift 8, returns bits
        /// 3–9, and shifts out 10 bits, leaving 6.
        /// </summary>
        internal int ReadBits(int count)
        {
            Position += count;
            for (int needed = count - (bitCount - bitIndex); needed > 0; needed -= 8)
            {
                // At end of stream ReadByte gives -1, and the checked cast makes that throw
                // OverflowException.
                buffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }

            int result = (int)(buffer >> bitIndex) & ((1 << count) - 1);
            bitIndex += count;
            // When every buffered bit has been consumed, the buffer resets, so the stream is
            // byte-aligned again.
            if (bitCount == bitIndex)
            {
                bitCount = bitIndex = 0;
                buffer = 0u;
                return result;
            }
            if (bitIndex >= 8)
            {
                buffer >>= bitIndex;
                bitCount -= bitIndex;
                bitIndex = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops the fewer-than-8 leftover bits, counting them in Position, so the next read starts
        /// at a byte boundary.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitIndex)
            {
                Position += bitCount - bitIndex;
            }
            bitCount = bitIndex = 0;
            buffer = 0u;
        }

        /// <summary>
        /// Bypasses the bit buffer, so it is valid only when that buffer is empty, as after the
        /// stored-block header.
        /// </summary>
        internal void ReadRaw(byte[] target, int offset, int count)
        {
            int read = stream.Read(target, offset, count);
            Position += read << 3;
        }
    }

    /// <summary>
    /// Circular buffer of recent output; position is the next write slot and TotalWritten counts
    /// all bytes ever written.
    /// </summary>
    private sealed class SlidingWindow
    {
        private byte[] data;

        private int position;

        internal int Size;

        internal long TotalWritten;

        internal SlidingWindow(int size)
        {
            Size = size;
            data = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            data[position++] = value;
            if (position >= Size)
            {
                position = 0;
            }
            TotalWritten++;
        }

        internal void Write(byte[] source, int offset, int count)
        {
            TotalWritten += count;
            // A write at least as large as the window keeps only its last Size bytes, stored from
            // slot 0.
            if (count >= Size)
            {
                Array.Copy(source, offset + count - Size, data, 0, Size);
                position = 0;
                return;
            }

            // The write wraps, splitting at the end of the array.
            if (position + count > Size)
            {
                int first = Size - position;
                int second = position + count - Size;
                Array.Copy(source, offset, data, position, first);
                Array.Copy(source, offset + first, data, 0, second);
                position = second;
                return;
            }

            Array.Copy(source, offset, data, position, count);
            position += count;
            if (position == Size)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes back; callers keep length at most distance.
        /// For example, with position 10, distance 30 and length 25, tail is 20, so 20 bytes come
        /// from the array's end and 5 from its start.
        /// </summary>
        internal byte[] ReadRecent(int distance, int length)
        {
            byte[] result = new byte[length];
            if (position >= distance)
            {
                Array.Copy(data, position - distance, result, 0, length);
                return result;
            }

            int tail = distance - position;
            if (tail < length)
            {
                Array.Copy(data, Size - tail, result, 0, tail);
                Array.Copy(data, 0, result, tail, length - tail);
            }
            else
            {
                Array.Copy(data, Size - tail, result, 0, length);
            }
            return result;
        }
    }
}
