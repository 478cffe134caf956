using System;
using System.Linq;

internal sealed class Inflater
{
    public static void Decompress(global::System.IO.Stream source, global::System.IO.Stream destination)
    {
        byte[] buffer = new byte[81920];
        global::Inflater.InflaterCore inflater = new global::Inflater.InflaterCore(source);
        while (true) {
            int read = inflater.Read(buffer, 0, buffer.Length);
            if (read > 0) destination.Write(buffer, 0, read);
            else break;
        }
    }

    public sealed class InflaterCore
    {
        private Inflater.BitReader _bitReader;
        private InflaterState _state;
        private bool _isFinalBlock;
        private int _storedRemaining;
        private long _blockStartBit;
        private long _lastBitPosition;
        private bool _isFinished;
        private int _pendingLength;
        private bool _isBlockEnded;

        private Inflater.OutputWindow _window =
            new global::Inflater.OutputWindow(32769);

        private int _blockType = -1;
        private int _distance = -1;

        public InflaterCore(global::System.IO.Stream source)
        {
            _bitReader = new global::Inflater.BitReader(source);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || _isFinished) return 0;

            var total = 0;
            while (total < count) {
                while (_blockType < 0 && !_isFinished) {
                    _isFinished = !ReadBlockHeader();
                }

                if (_isFinished) break;
                var read = ReadBlockData(buffer, offset + total, count - total);

                if (read > 0) total += read;
                else {
                    _blockType = -1;
                }
            }

            return total;
        }

        private bool ReadBlockHeader()
        {
            if (_isFinalBlock) {
                return false;
            }

            _blockStartBit = _bitReader.TotalBitsRead;
            _isFinalBlock = _bitReader.ReadBits(1) > 0;
            _blockType = _bitReader.ReadBits(4);

            if (_blockType == 1) {
                _bitReader.AlignToByte();
                var storedLength = _bitReader.ReadBits(16) ^ 0x92A4;
                _storedRemaining = storedLength;
                _state = null;
                _isBlockEnded = true;
            }
            else if (_blockType == 3) {
                _storedRemaining = 0;
                _state = global::HuffmanTables.FixedState;
                _isBlockEnded = false;
            }
            else if (_blockType == 10) {
                ReadDynamicTrees(_bitReader, out var literalRanges, out var distanceRanges);
                _storedRemaining = 0;
                _state = global::HuffmanTables.CreateState(
                    literalRanges,
                    distanceRanges
                );
                _isBlockEnded = false;
            }

            _lastBitPosition = _bitReader.TotalBitsRead;

            return true;
        }

        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int distance;
            var start = offset;
            if (_blockType == 1) {
                if (_storedRemaining > 0) {
                    var length = global::System.Math.Min(count, _storedRemaining);
                    _bitReader.ReadRawBytes(buffer, offset, length);
                    _window.WriteBytes(buffer, offset, length);
                    _storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!_isBlockEnded) {
                if (_pendingLength > 0)
                    CopyPending(buffer, ref offset, ref count);

                if (count > 0) {
                    var symbol = 0;

                    do {
                        symbol = global::Inflater.InflaterCore.DecodeSymbol(
                            _bitReader,
                            _state.LiteralTree
                        );
                        _isBlockEnded = symbol == 256;

                        if (_isBlockEnded)
                            break;

                        if (symbol < 256) {
                            buffer[offset++] = (byte)symbol;
                            count -= 1;
                            _window.WriteByte((byte)symbol);
                        }
                        else if (symbol <= 285) {
                            var length = ReadLength(_bitReader, symbol);

                            distance = ReadDistance(_bitReader, _state.DistanceTree);
                            _distance = distance;
                            _pendingLength = length;

                            CopyPending(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }

            _lastBitPosition = _bitReader.TotalBitsRead;

            return offset - start;
        }

        private void CopyPending(byte[] buffer, ref int offset, ref int count)
        {
            var length = global::System.Math.Min(_pendingLength, count);

            var history = _window.CopyFromHistory(
                _distance,
                global::System.Math.Min(length, _distance)
            );
            count = count - length;
            _pendingLength -= length;

            while (length > history.Length) {
                global::System.Array.Copy(
                    history,
                    0,
                    buffer,
                    offset,
                    history.Length
                );

                offset = offset + history.Length;
                length -= history.Length;
                _window.WriteBytes(history, 0, history.Length);
            }

            global::System.Array.Copy(history, 0, buffer, offset, length);
            offset = offset + length;
            _window.WriteBytes(history, 0, length);
        }

        public bool SkipBytes(int count)
        {
            var buffer = new byte[1024];
            int read;
            while ((count > 0) &&
                   ((read = Read(buffer, 0, global::System.Math.Min(1024, count)))
                    > 0))
                count -= read;

            return count <= 0;
        }

        public void DiscardRemaining()
        {
            var buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0) ;
        }

        private static int DecodeSymbol(global::Inflater.BitReader reader,
            global::HuffmanTree node)
        {
            while (node != null && !node.IsLeaf)
                node = (reader.ReadBits(1) > 0 ? node.OneChild : node.ZeroChild);
            return node.Symbol;
        }

        private static int ReadLength(global::Inflater.BitReader reader,
            int symbol)
        {
            global::HuffmanTables.GetLengthCode(symbol, out var baseValue, out var extraBits);
            if (extraBits <= 0) return baseValue;

            return baseValue + reader.ReadBits(extraBits);
        }

        private static int ReadDistance(global::Inflater.BitReader reader,
            global::HuffmanTree tree)
        {
            var symbol = global::Inflater.InflaterCore.DecodeSymbol(reader, tree);
            var baseValue = global::HuffmanTables.DistanceBase[symbol];
            var extraBits = global::HuffmanTables.DistanceExtraBits[symbol];
            if (extraBits > 0) {
                var extra = reader.ReadBits(extraBits);
                return baseValue + extra;
            }
            return baseValue;
        }

        private void ReadDynamicTrees(global::Inflater.BitReader reader,
            out global::IntRange[] literalRanges, out global::IntRange[] distanceRanges)
        {
            var literalCount = reader.ReadBits(5) + 257;
            var distanceCount = reader.ReadBits(5) + 1;
            var codeLengthCount = reader.ReadBits(4) + 4;

            var order = global::HuffmanTables.CodeLengthOrder;
            var codeLengthLengths = new int[19];

            for (var j = 0; j < codeLengthCount; j++)
                codeLengthLengths[order[j]] = reader.ReadBits(3);

            var codeLengthTree = global::HuffmanTables.BuildTree(
                global::HuffmanTables.CreateRanges(codeLengthLengths)
            );

            var lengths = global::Inflater.InflaterCore.ReadCodeLengths(
                reader,
                codeLengthTree,
                literalCount + distanceCount
            );
            literalRanges = new global::IntRange[literalCount];

            for (var j = 0; j < literalCount; j++)
                literalRanges[j].Maximum = lengths[j];

            global::HuffmanTables.AssignCodes(literalRanges);

            distanceRanges = new global::IntRange[distanceCount];
            for (var j = 0; j < distanceCount; j++)
                distanceRanges[j].Maximum = lengths[j + literalCount];

            global::HuffmanTables.AssignCodes(distanceRanges);
        }

        private static int[] ReadCodeLengths(
            global::Inflater.BitReader reader,
            global::HuffmanTree tree, int count)
        {
            var lengths = new int[count];
            var index = 0;
            var symbol = 0;

            while (index < count) {
                symbol = global::Inflater.InflaterCore.DecodeSymbol(reader, tree);
                if (symbol < 16)
                    lengths[index] = symbol;
                else if (symbol == 16) {
                    var repeat = reader.ReadBits(2) + 3;
                    for (var k = 0; k < repeat; k++)
                        lengths[index + k] = lengths[index - 1];
                    index += repeat - 1;
                }
                else if (symbol == 17) {
                    var zeros = reader.ReadBits(3) + 3;
                    index += zeros - 1;
                }
                else if (symbol == 18) {
                    var zeros = reader.ReadBits(7) + 11;
                    index += zeros - 1;
                }

                index++;
            }

            return lengths;
        }

        internal static int NormalizeIndex(int index)
        {
            switch (index - 43) {
                case 3: return -6;
                case 10: return -26;
                case 18: return -27;
                case 16: return -32;
                case 11: return -4;
                case 8: return -3;
                case 13: return -22;
                case 2: return -2;
                case 17: return -13;
                case 0: return -12;
                case 1: return -20;
                default: return -1;
            }
        }
    }

    private sealed class BitReader
    {
        private uint _buffer;
        private int _bitOffset;
        private int _bitCount;
        private global::System.IO.Stream _stream;

        internal long TotalBitsRead;

        internal BitReader(global::System.IO.Stream stream)
        {
            _stream = stream;
        }

        internal int ReadBits(int count)
        {
            TotalBitsRead += count;
            for (int missing = count - (_bitCount - _bitOffset); missing > 0; missing -= 8) {
                _buffer |= checked((uint) _stream.ReadByte()) << _bitCount;
                _bitCount += 8;
            }

            int value = count == 0 ? 0 : (int) (_buffer >> _bitOffset) & ((1 << count) - 1);
            _bitOffset += count;
            if (_bitCount == _bitOffset) {
                _bitCount = 0;
                _bitOffset = 0;
                _buffer = 0;
                return value;
            }

            if (_bitOffset >= 8) {
                _buffer >>= _bitOffset;
                _bitCount -= _bitOffset;
                _bitOffset = 0;
            }

            return value;
        }

        internal void AlignToByte()
        {
            if ((_bitCount != _bitOffset)) {
                TotalBitsRead += _bitCount - _bitOffset;
            }

            _bitCount = 0;
            _bitOffset = 0;
            _buffer = 0;
        }

        internal void ReadRawBytes(byte[] buffer, int offset, int count)
        {
            var read = _stream.Read(buffer, offset, count);
            TotalBitsRead += read << 3;
        }
    }

    private sealed class OutputWindow
    {
        private byte[] _buffer;
        private int _position;
        internal int WindowSize;

        internal long TotalWritten;

        internal OutputWindow(int size)
        {
            WindowSize = size;
            _buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            _buffer[_position++] = value;
            if (_position >= WindowSize)
                _position = 0;
            TotalWritten += 1;
        }

        internal void WriteBytes(byte[] source, int offset, int count)
        {
            TotalWritten += count;
            if (count >= WindowSize) {
                global::System.Array.Copy(
                    source,
                    offset + count - WindowSize,
                    _buffer,
                    0,
                    WindowSize
                );
                _position = 0;
                return;
            }

            if (_position + count > WindowSize) {
                var firstPart = WindowSize - _position;
                global::System.Array.Copy(source, offset, _buffer, _position, firstPart);
                global::System.Array.Copy(source, offset + firstPart, _buffer, 0, _position + count - WindowSize);
                _position = _position + count - WindowSize;
            }
            else {
                global::System.Array.Copy(source, offset, _buffer, _position, count);
                _position += count;
                if (_position == WindowSize)
                    _position = 0;
            }
        }

        internal byte[] CopyFromHistory(int distance, int count)
        {
            var result = new byte[count];
            if (_position >= distance) {
                global::System.Array.Copy(_buffer, (_position - distance),
                    result, 0, count);
            }
            else {
                var tailLength = distance - _position;

                if (tailLength < count) {
                    global::System.Array.Copy(_buffer, WindowSize - tailLength, result, 0, tailLength);
                    global::System.Array.Copy(_buffer, 0, result, tailLength, count - tailLength);
                }
                else {
                    global::System.Array.Copy(_buffer, WindowSize - tailLength,
                        result, 0, count);
                }
            }

            return result;
        }
    }
}
