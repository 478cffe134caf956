using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode ZeroChild;
    internal HuffmanNode OneChild;

    internal static int SelectCode(int value)
    {
        switch (value)
        {
            case 98:
                return -1;
            case 99:
                return -30;
            case 100:
                return -23;
            case 103:
                return -3;
            case 104:
                return -15;
            case 108:
                return -8;
            case 113:
                return -14;
            case 114:
                return -11;
            case 115:
                return -16;
            case 116:
                return -4;
            default:
                return -1;
        }
    }
}

internal sealed class CodeTrees
{
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;
}

internal sealed class Inflater
{
    public static void Decompress(Stream input, Stream output)
    {
        byte[] buffer = new byte[81920];
        Inflater.InflateStream stream = new Inflater.InflateStream(input);
        while (true)
        {
            int read = stream.Read(buffer, 0, buffer.Length);
            if (read <= 0)
                break;
            output.Write(buffer, 0, read);
        }
    }

    public sealed class InflateStream
    {
        private const int FixedBlock = 2;
        private const int DynamicBlock = 8;
        private const int StoredBlock = 10;

        private Inflater.BitReader reader;
        private CodeTrees trees;
        private bool isFinalBlock;
        private int storedRemaining;
        private long blockStart;
        private long position;
        private bool endOfStream;
        private int copyLength;
        private bool blockDone;
        private Inflater.OutputWindow window = new Inflater.OutputWindow(32769);
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateStream(Stream stream)
        {
            this.reader = new Inflater.BitReader(stream);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || this.endOfStream)
                return 0;
            int total = 0;
            while (total < count)
            {
                while (this.blockType < 0 && !this.endOfStream)
                    this.endOfStream = !this.ReadBlockHeader();
                if (this.endOfStream)
                    break;
                int read = this.ReadBlock(buffer, offset + total, count - total);
                if (read <= 0)
                    this.blockType = -1;
                else
                    total += read;
            }
            return total;
        }

        private bool ReadBlockHeader()
        {
            if (this.isFinalBlock)
                return false;
            this.blockStart = this.reader.bitsRead;
            this.isFinalBlock = this.reader.ReadBits(1) > 0;
            this.blockType = this.reader.ReadBits(4);
            if (this.blockType == StoredBlock)
            {
                this.reader.AlignToByte();
                int storedLength = this.reader.ReadBits(16) ^ 29043;
                this.storedRemaining = storedLength;
                this.trees = null;
                this.blockDone = true;
            }
            else if (this.blockType == FixedBlock)
            {
                this.storedRemaining = 0;
                this.trees = InflateTables.FixedTrees;
                this.blockDone = false;
            }
            else if (this.blockType == DynamicBlock)
            {
                HuffmanCode[] literalCodes;
                HuffmanCode[] distanceCodes;
                this.ReadDynamicCodes(this.reader, out literalCodes, out distanceCodes);
                this.storedRemaining = 0;
                this.trees = InflateTables.BuildTrees(literalCodes, distanceCodes);
                this.blockDone = false;
            }
            this.position = this.reader.bitsRead;
            return true;
        }

        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (this.blockType == StoredBlock)
            {
                if (this.storedRemaining > 0)
                {
                    int length = Math.Min(count, this.storedRemaining);
                    this.reader.ReadRaw(buffer, offset, length);
                    this.window.CopyBytes(buffer, offset, length);
                    this.storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!this.blockDone)
            {
                if (this.copyLength > 0)
                    this.CopyMatch(buffer, ref offset, ref count);
                if (count > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(this.reader, this.trees.LiteralTree);
                        this.blockDone = symbol == 256;
                        if (this.blockDone)
                            break;
                        if (symbol < 256)
                        {
                            buffer[offset++] = (byte)symbol;
                            this.window.WriteByte((byte)symbol);
                            count--;
                            continue;
                        }
                        if (symbol <= 285)
                        {
                            int length = ReadLength(this.reader, symbol);
                            int distance = ReadDistance(this.reader, this.trees.DistanceTree);
                            this.copyDistance = distance;
                            this.copyLength = length;
                            this.CopyMatch(buffer, ref offset, ref count);
                        }
                    }
                    while (count > 0);
                }
            }
            this.position = this.reader.bitsRead;
            return offset - start;
        }

        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(this.copyLength, count);
            byte[] history = this.window.CopyHistory(this.copyDistance, Math.Min(length, this.copyDistance));
            count = count - length;
            this.copyLength -= length;
            while (length > history.Length)
            {
                Array.Copy(history, 0, buffer, offset, history.Length);
                offset = offset + history.Length;
                length -= history.Length;
                this.window.CopyBytes(history, 0, history.Length);
            }
            Array.Copy(history, 0, buffer, offset, length);
            offset = offset + length;
            this.window.CopyBytes(history, 0, length);
        }

        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = this.Read(buffer, 0, Math.Min(1024, count))) > 0)
                count -= read;
            return count <= 0;
        }

        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (this.Read(buffer, 0, 1024) > 0)
            {
            }
        }

        private static int DecodeSymbol(Inflater.BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
                node = reader.ReadBits(1) > 0 ? node.OneChild : node.ZeroChild;
            return node.Symbol;
        }

        private static int ReadLength(Inflater.BitReader reader, int symbol)
        {
            int lengthBase;
            int extraBits;
            InflateTables.GetLengthBase(symbol, out lengthBase, out extraBits);
            if (extraBits > 0)
                return lengthBase + reader.ReadBits(extraBits);
            return lengthBase;
        }

        private static int ReadDistance(Inflater.BitReader reader, HuffmanNode tree)
        {
            int code = DecodeSymbol(reader, tree);
            int distanceBase = InflateTables.DistanceBase[code];
            int extraBits = InflateTables.DistanceExtraBits[code];
            if (extraBits <= 0)
                return distanceBase;
            int extra = reader.ReadBits(extraBits);
            return distanceBase + extra;
        }

        private void ReadDynamicCodes(Inflater.BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = InflateTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            HuffmanNode codeLengthTree = InflateTables.BuildTree(InflateTables.CreateCodes(codeLengthLengths));
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
                literalCodes[i].Length = lengths[i];
            InflateTables.AssignCodes(literalCodes);
            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
                distanceCodes[i].Length = lengths[i + literalCount];
            InflateTables.AssignCodes(distanceCodes);
        }

        private static int[] ReadCodeLengths(Inflater.BitReader reader, HuffmanNode tree, int count)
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
                    for (int i = 0; i < repeat; i++)
                        lengths[index + i] = lengths[index - 1];
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    index += zeros - 1;
                }
            }
            return lengths;
        }
    }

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

        internal int ReadBits(int count)
        {
            this.bitsRead += count;
            for (int needed = count - (this.bitCount - this.bitPosition); needed > 0; needed -= 8)
            {
                this.bitBuffer |= checked((uint)this.stream.ReadByte()) << this.bitCount;
                this.bitCount += 8;
            }
            int result = (int)(this.bitBuffer >> this.bitPosition) & ((1 << count) - 1);
            this.bitPosition += count;
            if (this.bitCount == this.bitPosition)
            {
                this.bitCount = this.bitPosition = 0;
                this.bitBuffer = 0u;
                return result;
            }
            if (this.bitPosition >= 8)
            {
                this.bitBuffer >>= this.bitPosition;
                this.bitCount -= this.bitPosition;
                this.bitPosition = 0;
            }
            return result;
        }

        internal void AlignToByte()
        {
            if (this.bitCount != this.bitPosition)
                this.bitsRead += this.bitCount - this.bitPosition;
            this.bitCount = this.bitPosition = 0;
            this.bitBuffer = 0u;
        }

        internal void ReadRaw(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = this.stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                    break;
                total += read;
            }
            this.bitsRead += total << 3;
        }
    }

    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int position;
        internal int windowSize;
        internal long totalWritten;

        internal OutputWindow(int size)
        {
            this.windowSize = size;
            this.buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            this.buffer[this.position++] = value;
            if (this.position >= this.windowSize)
                this.position = 0;
            this.totalWritten++;
        }

        internal void CopyBytes(byte[] source, int offset, int count)
        {
            this.totalWritten += count;
            if (count >= this.windowSize)
            {
                Array.Copy(source, offset + count - this.windowSize, this.buffer, 0, this.windowSize);
                this.position = 0;
                return;
            }
            if (this.position + count > this.windowSize)
            {
                int firstPart = this.windowSize - this.position;
                int secondPart = this.position + count - this.windowSize;
                Array.Copy(source, offset, this.buffer, this.position, firstPart);
                Array.Copy(source, offset + firstPart, this.buffer, 0, secondPart);
                this.position = secondPart;
                return;
            }
            Array.Copy(source, offset, this.buffer, this.position, count);
            this.position += count;
            if (this.position == this.windowSize)
                this.position = 0;
        }

        internal byte[] CopyHistory(int distance, int length)
        {
            byte[] result = new byte[length];
            if (this.position >= distance)
            {
                Array.Copy(this.buffer, this.position - distance, result, 0, length);
            }
            else
            {
                int wrapped = distance - this.position;
                if (wrapped >= length)
                {
                    Array.Copy(this.buffer, this.windowSize - wrapped, result, 0, length);
                }
                else
                {
                    Array.Copy(this.buffer, this.windowSize - wrapped, result, 0, wrapped);
                    Array.Copy(this.buffer, 0, result, wrapped, length - wrapped);
                }
            }
            return result;
        }
    }
}

internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
{
    public XorCipher()
    {
        this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        this.KeySize = 128;
        this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        this.BlockSize = 128;
    }

    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        key.CopyTo(this.Key, 0);
        iv.CopyTo(this.IV, 0);
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        key.CopyTo(this.Key, 0);
        iv.CopyTo(this.IV, 0);
        return this;
    }

    public override void GenerateIV()
    {
        byte[] iv = new byte[16];
        RandomNumberGenerator.Fill(iv);
        this.IV = iv;
    }

    public override void GenerateKey()
    {
        byte[] key = new byte[16];
        RandomNumberGenerator.Fill(key);
        this.Key = key;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        int keyLength = this.Key.Length;
        int ivLength = this.IV.Length;
        for (int i = 0; i < inputCount; i++)
        {
            int ivByte = this.IV[i % ivLength];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ this.Key[ivByte % keyLength]);
        }
        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        byte[] output = new byte[inputCount];
        this.TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
        return output;
    }

    public bool CanReuseTransform
    {
        get
        {
            return true;
        }
    }

    public bool CanTransformMultipleBlocks
    {
        get
        {
            return true;
        }
    }

    public int InputBlockSize
    {
        get
        {
            return 16;
        }
    }

    public int OutputBlockSize
    {
        get
        {
            return 16;
        }
    }
}
