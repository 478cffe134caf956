using System;
using System.IO;

internal sealed class Inflater
{
    public static void Decompress(Stream input, Stream output)
    {
        var buffer = new byte[81920];
        var decoder = new InflateDecoder(input);
        while (true)
        {
            var read = decoder.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                break;
            }

            output.Write(buffer, 0, read);
        }
    }

    public sealed class InflateDecoder
    {
        private const int StoredBlock = 5;
        private const int FixedBlock = 4;
        private const int DynamicBlock = 1;
        private const int EndOfBlock = 256;

        private readonly BitReader input;
        private readonly OutputWindow window = new OutputWindow(32769);
        private HuffmanTrees trees;
        private bool isFinalBlock;
        private int storedRemaining;
        private bool finished;
        private int copyLength;
        private bool blockDone;
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateDecoder(Stream stream)
        {
            input = new BitReader(stream);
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
                    blockType = -1;
                }
            }

            return total;
        }

        public bool Skip(int count)
        {
            var buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }

            return count <= 0;
        }

        public void SkipToEnd()
        {
            var buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        private bool ReadBlockHeader()
        {
            if (isFinalBlock)
            {
                return false;
            }

            isFinalBlock = input.ReadBits(1) > 0;
            blockType = input.ReadBits(3);
            if (blockType == StoredBlock)
            {
                input.AlignToByte();
                storedRemaining = input.ReadBits(16) ^ 11201;
                trees = null;
                blockDone = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                trees = kksidaseop.jyjcuovhjb;
                blockDone = false;
            }
            else if (blockType == DynamicBlock)
            {
                ReadDynamicCodes(input, out var literalCodes, out var distanceCodes);
                storedRemaining = 0;
                trees = kksidaseop.kxdalfhnvt(literalCodes, distanceCodes);
                blockDone = false;
            }

            return true;
        }

        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            var start = offset;
            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    var length = Math.Min(count, storedRemaining);
                    input.ReadBytes(buffer, offset, length);
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!blockDone)
            {
                if (copyLength > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                while (count > 0)
                {
                    var symbol = DecodeSymbol(input, trees.LiteralTree);
                    blockDone = symbol == EndOfBlock;
                    if (blockDone)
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

                    if (symbol <= 285)
                    {
                        var length = ReadLength(input, symbol);
                        copyDistance = ReadDistance(input, trees.DistanceTree);
                        copyLength = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }

            return offset - start;
        }

        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            var length = Math.Min(copyLength, count);
            var chunk = window.ReadBack(copyDistance, Math.Min(length, copyDistance));
            count -= length;
            copyLength -= length;
            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }

            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            window.Write(chunk, 0, length);
        }

        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.One : node.Zero;
            }

            return node.Symbol;
        }

        private static int ReadLength(BitReader reader, int symbol)
        {
            kksidaseop.kxdalfhnvw(symbol, out var baseLength, out var extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }

            return baseLength;
        }

        private static int ReadDistance(BitReader reader, HuffmanNode tree)
        {
            var symbol = DecodeSymbol(reader, tree);
            var baseDistance = kksidaseop.jyjcuovhjf[symbol];
            var extraBits = kksidaseop.jyjcuovhjg[symbol];
            if (extraBits <= 0)
            {
                return baseDistance;
            }

            return baseDistance + reader.ReadBits(extraBits);
        }

        private void ReadDynamicCodes(BitReader reader, out kksidaseor[] literalCodes, out kksidaseor[] distanceCodes)
        {
            var literalCount = reader.ReadBits(5) + 257;
            var distanceCount = reader.ReadBits(5) + 1;
            var codeLengthCount = reader.ReadBits(4) + 4;
            var order = kksidaseop.jyjcuovhjc;
            var codeLengthLengths = new int[19];
            for (var i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }

            var codeLengthTree = kksidaseop.kxdalfhnvu(kksidaseop.kxdalfhnvr(codeLengthLengths));
            var lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new kksidaseor[literalCount];
            for (var i = 0; i < literalCount; i++)
            {
                literalCodes[i].jyjcuovhjh = lengths[i];
            }

            kksidaseop.kxdalfhnvs(literalCodes);

            distanceCodes = new kksidaseor[distanceCount];
            for (var i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].jyjcuovhjh = lengths[i + literalCount];
            }

            kksidaseop.kxdalfhnvs(distanceCodes);
        }

        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            var lengths = new int[count];
            for (var i = 0; i < count; i++)
            {
                var symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    var repeat = reader.ReadBits(2) + 3;
                    for (var j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }

                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    var zeros = reader.ReadBits(3) + 3;
                    i += zeros - 1;
                }
                else if (symbol == 18)
                {
                    var zeros = reader.ReadBits(7) + 11;
                    i += zeros - 1;
                }
            }

            return lengths;
        }
    }

    private sealed class BitReader
    {
        private readonly Stream stream;
        private uint bitBuffer;
        private int consumedBits;
        private int bufferedBits;
        internal long Position;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            Position += count;
            for (var missing = count - (bufferedBits - consumedBits); missing > 0; missing -= 8)
            {
                bitBuffer |= checked((uint)stream.ReadByte()) << bufferedBits;
                bufferedBits += 8;
            }

            var result = (int)(bitBuffer >> consumedBits) & ((1 << count) - 1);
            consumedBits += count;
            if (bufferedBits == consumedBits)
            {
                bufferedBits = consumedBits = 0;
                bitBuffer = 0u;
                return result;
            }

            if (consumedBits >= 8)
            {
                bitBuffer >>= consumedBits;
                bufferedBits -= consumedBits;
                consumedBits = 0;
            }

            return result;
        }

        internal void AlignToByte()
        {
            if (bufferedBits != consumedBits)
            {
                Position += bufferedBits - consumedBits;
            }

            bufferedBits = consumedBits = 0;
            bitBuffer = 0u;
        }

        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            var read = stream.Read(buffer, offset, count);
            Position += read << 3;
        }
    }

    private sealed class OutputWindow
    {
        private readonly byte[] data;
        private int position;
        internal int Size;
        internal long TotalWritten;

        internal OutputWindow(int size)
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

        internal void Write(byte[] buffer, int offset, int count)
        {
            TotalWritten += count;
            if (count >= Size)
            {
                Array.Copy(buffer, offset + count - Size, data, 0, Size);
                position = 0;
                return;
            }

            if (position + count > Size)
            {
                var firstPart = Size - position;
                var secondPart = position + count - Size;
                Array.Copy(buffer, offset, data, position, firstPart);
                Array.Copy(buffer, offset + firstPart, data, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(buffer, offset, data, position, count);
            position += count;
            if (position == Size)
            {
                position = 0;
            }
        }

        internal byte[] ReadBack(int distance, int length)
        {
            var result = new byte[length];
            if (position >= distance)
            {
                Array.Copy(data, position - distance, result, 0, length);
                return result;
            }

            var tail = distance - position;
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
