using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class InflateTables
{
    internal HuffmanNode LiteralTree;

    internal HuffmanNode DistanceTree;

    internal static int LengthBase(int code)
    {
        return code switch
        {
            93 => -55,
            95 => -60,
            98 => -51,
            100 => -57,
            104 => -64,
            _ => -1,
        };
    }
}

internal sealed class Inflate
{
    public static void CopyStream(System.IO.Stream input, System.IO.Stream output)
    {
        byte[] buffer = new byte[81920];
        Inflater inflater = new Inflater(input);
        int read;
        while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    internal static int DistanceBase(int code)
    {
        return code switch
        {
            58 => -125,
            61 => -11,
            62 => -10,
            64 => -13,
            67 => -121,
            71 => -127,
            73 => -17,
            75 => -32,
            76 => -24,
            77 => -25,
            78 => -22,
            81 => -9,
            86 => -28,
            _ => -1,
        };
    }

    public sealed class Inflater
    {
        private readonly BitReader _input;
        private InflateTables _tables;
        private bool _lastBlock;
        private int _storedRemaining;
        private long _blockStart;
        private long _blockEnd;
        private bool _finished;
        private int _copyLength;
        private bool _blockDone;
        private readonly OutputWindow _window = new OutputWindow(32769);
        private int _blockType = -1;
        private int _copyDistance = -1;

        public Inflater(System.IO.Stream input)
        {
            _input = new BitReader(input);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || _finished)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                while (_blockType < 0 && !_finished)
                {
                    _finished = !ReadBlockHeader();
                }

                if (_finished)
                {
                    break;
                }

                int read = DecodeBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    _blockType = -1;
                }
            }

            return total;
        }

        private bool ReadBlockHeader()
        {
            if (_lastBlock)
            {
                return false;
            }

            _blockStart = _input.TotalBitsRead;
            _lastBlock = _input.ReadBits(1) > 0;
            _blockType = _input.ReadBits(4);
            if (_blockType == 1)
            {
                _input.AlignToByte();
                int length = _input.ReadBits(16) ^ 4214;
                _storedRemaining = length;
                _tables = null;
                _blockDone = true;
            }
            else if (_blockType == 14)
            {
                _storedRemaining = 0;
                _tables = DeflateTables.FixedTables;
                _blockDone = false;
            }
            else if (_blockType == 8)
            {
                ReadDynamicTables(_input, out HuffmanEntry[] literals, out HuffmanEntry[] distances);
                _storedRemaining = 0;
                _tables = DeflateTables.CreateTables(literals, distances);
                _blockDone = false;
            }

            _blockEnd = _input.TotalBitsRead;
            return true;
        }

        private int DecodeBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (_blockType == 1)
            {
                if (_storedRemaining > 0)
                {
                    int length = Math.Min(count, _storedRemaining);
                    _input.ReadBytes(buffer, offset, length);
                    _window.WriteBytes(buffer, offset, length);
                    _storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!_blockDone)
            {
                if (_copyLength > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                if (count > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(_input, _tables.LiteralTree);
                        _blockDone = symbol == 256;
                        if (_blockDone)
                        {
                            break;
                        }

                        if (symbol < 256)
                        {
                            buffer[offset++] = (byte)symbol;
                            _window.WriteByte((byte)symbol);
                            count -= 1;
                            continue;
                        }

                        if (symbol <= 285)
                        {
                            int length = ReadLength(_input, symbol);
                            int distance = ReadDistance(_input, _tables.DistanceTree);
                            _copyDistance = distance;
                            _copyLength = length;
                            CopyMatch(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }

            _blockEnd = _input.TotalBitsRead;
            return offset - start;
        }

        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(_copyLength, count);
            byte[] data = _window.GetRecentBytes(_copyDistance, Math.Min(length, _copyDistance));
            count = count - length;
            _copyLength -= length;
            while (length > data.Length)
            {
                Array.Copy(data, 0, buffer, offset, data.Length);
                offset = offset + data.Length;
                length -= data.Length;
                _window.WriteBytes(data, 0, data.Length);
            }

            Array.Copy(data, 0, buffer, offset, length);
            offset = offset + length;
            _window.WriteBytes(data, 0, length);
        }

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

        public void Finish()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.One : node.Zero;
            }

            return node.Value;
        }

        private static int ReadLength(BitReader reader, int symbol)
        {
            DeflateTables.GetLengthInfo(symbol, out int baseValue, out int extraBits);
            if (extraBits > 0)
            {
                return baseValue + reader.ReadBits(extraBits);
            }

            return baseValue;
        }

        private static int ReadDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseValue = DeflateTables.DistanceBases[symbol];
            int extraBits = DeflateTables.DistanceExtraBits[symbol];
            if (extraBits <= 0)
            {
                return baseValue;
            }

            return baseValue + reader.ReadBits(extraBits);
        }

        private void ReadDynamicTables(BitReader reader, out HuffmanEntry[] literals, out HuffmanEntry[] distances)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengths[order[i]] = reader.ReadBits(3);
            }

            HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateEntries(codeLengths));
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literals = new HuffmanEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literals[i].CodeLength = lengths[i];
            }

            DeflateTables.AssignCodes(literals);

            distances = new HuffmanEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distances[i].CodeLength = lengths[i + literalCount];
            }

            DeflateTables.AssignCodes(distances);
        }

        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }

                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = reader.ReadBits(3) + 3;
                    i += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = reader.ReadBits(7) + 11;
                    i += repeat - 1;
                }
            }

            return lengths;
        }
    }

    private sealed class BitReader
    {
        private uint _bits;
        private int _bitPosition;
        private int _bitCount;
        private readonly System.IO.Stream _stream;
        internal long TotalBitsRead;

        internal BitReader(System.IO.Stream stream)
        {
            _stream = stream;
        }

        internal int ReadBits(int count)
        {
            TotalBitsRead += count;
            for (int needed = count - (_bitCount - _bitPosition); needed > 0; needed -= 8)
            {
                _bits |= checked((uint)_stream.ReadByte()) << _bitCount;
                _bitCount += 8;
            }

            int result = (int)(_bits >> _bitPosition) & ((1 << count) - 1);
            _bitPosition += count;
            if (_bitCount == _bitPosition)
            {
                _bitCount = _bitPosition = 0;
                _bits = 0u;
                return result;
            }

            if (_bitPosition >= 8)
            {
                _bits >>= _bitPosition;
                _bitCount -= _bitPosition;
                _bitPosition = 0;
            }

            return result;
        }

        internal void AlignToByte()
        {
            if (_bitCount != _bitPosition)
            {
                TotalBitsRead += _bitCount - _bitPosition;
            }

            _bitCount = _bitPosition = 0;
            _bits = 0u;
        }

        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int read = _stream.Read(buffer, offset, count);
            TotalBitsRead += read << 3;
        }
    }

    private sealed class OutputWindow
    {
        private readonly byte[] _buffer;
        private int _position;
        internal int BufferSize;
        internal long TotalWritten;

        internal OutputWindow(int size)
        {
            BufferSize = size;
            _buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            _buffer[_position++] = value;
            if (_position >= BufferSize)
            {
                _position = 0;
            }

            TotalWritten++;
        }

        internal void WriteBytes(byte[] data, int offset, int count)
        {
            TotalWritten += count;
            if (count >= BufferSize)
            {
                Array.Copy(data, offset, _buffer, 0, BufferSize);
                _position = 0;
                return;
            }

            if (_position + count > BufferSize)
            {
                int firstPart = BufferSize - _position;
                int secondPart = _position + count - BufferSize;
                Array.Copy(data, offset, _buffer, _position, firstPart);
                Array.Copy(data, offset + firstPart, _buffer, 0, secondPart);
                _position = secondPart;
                return;
            }

            Array.Copy(data, offset, _buffer, _position, count);
            _position += count;
            if (_position == BufferSize)
            {
                _position = 0;
            }
        }

        internal byte[] GetRecentBytes(int distance, int length)
        {
            byte[] result = new byte[length];
            if (_position >= distance)
            {
                Array.Copy(_buffer, _position - distance, result, 0, length);
                return result;
            }

            int wrapped = distance - _position;
            if (wrapped < length)
            {
                Array.Copy(_buffer, BufferSize - wrapped, result, 0, wrapped);
                Array.Copy(_buffer, 0, result, wrapped, length - wrapped);
            }
            else
            {
                Array.Copy(_buffer, BufferSize - wrapped, result, 0, length);
            }

            return result;
        }
    }
}

internal sealed class XorCipher : System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.ICryptoTransform, IDisposable
{
    public XorCipher()
    {
        this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 128, 0) };
        this.KeySize = 128;
        this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 128, 0) };
        this.BlockSize = 128;
    }

    public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        key.CopyTo(this.Key, 0);
        iv.CopyTo(this.IV, 0);
        return this;
    }

    public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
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

    public int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        int keyLength = this.Key.Length;
        int ivLength = this.IV.Length;
        for (int i = 0; i < count; ++i)
        {
            int keyBlock = this.IV[i % ivLength];
            output[i + outputOffset] = (byte)(input[i + inputOffset] ^ (this.Key[keyBlock % keyLength]));
        }

        return count;
    }

    public byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
    {
        byte[] result = new byte[count];
        this.TransformBlock(input, inputOffset, count, result, 0);
        return (result);
    }

    public bool CanReuseTransform => true;
    public bool CanTransformMultipleBlocks => true;
    public int InputBlockSize => 16;
    public int OutputBlockSize => 16;
}
