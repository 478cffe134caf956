/*
 * Decompresses a Deflate-style bit stream into bytes that the caller pulls on demand.
 * DecodingReader reads block headers through BitReader, then for each block copies stored bytes
 * directly or walks Huffman trees from CodeTables to emit literals and back-references. Every
 * emitted byte also goes into SlidingWindow, which is where back-references copy from. A
 * back-reference longer than the caller's buffer is kept in _copyLength/_copyDistance and finished
 * on the next Read. Decompress just calls Read repeatedly and writes each chunk to the output
 * stream.
 */
using System;
using System.IO;

internal sealed class DeflateDecoder
{
    public sealed class DecodingReader
    {
        private readonly BitReader _bitReader;

        /// <summary>
        /// Trees for the current compressed block; null while a stored block is active.
        /// </summary>
        private CodeTables _tables;

        private bool _isFinalBlock;

        /// <summary>
        /// Bytes still to copy from the current stored block.
        /// </summary>
        private int _storedRemaining;

        private long _blockStartBit;

        private long _currentBit;

        private bool _endOfStream;

        /// <summary>
        /// Bytes of a back-reference not yet emitted because the caller's buffer filled; CopyMatch
        /// resumes them at the start of the next ReadBlock.
        /// </summary>
        private int _copyLength;

        private bool _blockEnded;

        /// <summary>
        /// Circular history of output bytes; back-reference distances are measured back from its
        /// newest byte.
        /// </summary>
        private readonly SlidingWindow _window = new SlidingWindow(32769);

        /// <summary>
        /// -1 means no block is active, so Read must parse a header before producing more bytes.
        /// </summary>
        private int _blockType = -1;

        private int _copyDistance = -1;

        public DecodingReader(
            Stream input)
        {
            _bitReader = new BitReader(input);
        }

        /// <summary>
        /// Fills the buffer with up to count bytes, crossing block boundaries as needed; it returns
        /// fewer than count only once the final block is exhausted, and 0 after that.
        /// </summary>
        public int Read(
            byte[] buffer,
            int offset,
            int count)
        {
            if (count == 0 || _endOfStream) return 0;

            var total = 0;
            while (total < count)
            {
                while (_blockType < 0 && !_endOfStream) _endOfStream = !ReadBlockHeader();

                if (_endOfStream) break;

                // A return of 0 means the current block has nothing left, so the type is reset and
                // the next pass reads a new header.
                var read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0)
                    total += read;
                else
                    _blockType = -1;
            }

            return total;
        }

        /// <summary>
        /// Returns false only when the previous block was marked final; otherwise it reads a 1-bit
        /// final flag and a 3-bit type and prepares that block's state.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (_isFinalBlock) return false;

            _blockStartBit = _bitReader.BitPosition;
            _isFinalBlock = _bitReader.ReadBits(1) > 0;
            _blockType = _bitReader.ReadBits(3);
            if (_blockType == 4)
            {
                // A stored length starts on a byte boundary, so the bits left in the current byte
                // are dropped first.
                _bitReader.AlignToByte();
                _storedRemaining = _bitReader.ReadBits(16) ^ 9136;
                _tables = null;
                // Marking a stored block as ended keeps ReadBlock off the Huffman path; stored
                // data is tracked only by _storedRemaining.
                _blockEnded = true;
            }
            else if (_blockType == 3)
            {
                _storedRemaining = 0;
                _tables = DeflateTables.FixedTables;
                _blockEnded = false;
            }
            else if (_blockType == 5)
            {
                ReadDynamicTables(_bitReader, out var literalCodes, out var distanceCodes);
                _storedRemaining = 0;
                _tables = DeflateTables.BuildTables(literalCodes, distanceCodes);
                _blockEnded = false;
            }
            else
            {
                throw new InvalidDataException("Unknown block type.");
            }

            _currentBit = _bitReader.BitPosition;
            return true;
        }

        /// <summary>
        /// Returns the number of bytes written; it stops at the end-of-block symbol or when count
        /// reaches 0, and a block that is already finished yields 0.
        /// </summary>
        private int ReadBlock(
            byte[] buffer,
            int offset,
            int count)
        {
            var start = offset;
            if (_blockType == 4)
            {
                if (_storedRemaining > 0)
                {
                    var length = Math.Min(count, _storedRemaining);
                    _bitReader.ReadBytes(buffer, offset, length);
                    _window.Write(buffer, offset, length);
                    _storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!_blockEnded)
            {
                // Finish any back-reference cut short by the previous call before decoding new
                // symbols.
                if (_copyLength > 0) CopyMatch(buffer, ref offset, ref count);

                while (count > 0)
                {
                    var symbol = DecodeSymbol(_bitReader, _tables.LiteralRoot);
                    _blockEnded = symbol == 256;
                    if (_blockEnded) break;

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        _window.WriteByte((byte)symbol);
                        count--;
                        continue;
                    }

                    // Symbols 257 to 285 encode a length, and a distance code from the second tree
                    // always follows.
                    if (symbol <= 285)
                    {
                        var length = ReadLength(_bitReader, symbol);
                        var distance = ReadDistance(_bitReader, _tables.DistanceRoot);
                        _copyDistance = distance;
                        _copyLength = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                    else
                    {
                        throw new InvalidDataException("Invalid literal/length symbol.");
                    }
                }
            }

            _currentBit = _bitReader.BitPosition;
            return offset - start;
        }

        /// <summary>
        /// Emits min(_copyLength, count) bytes copied from _copyDistance bytes back. When the
        /// distance is shorter than the length, the recent slice is repeated. Example: window ends
        /// "ab", distance 2, length 5: recent is "ab", the loop writes "ab" twice, then one more
        /// byte gives "ababa".
        /// </summary>
        private void CopyMatch(
            byte[] buffer,
            ref int offset,
            ref int count)
        {
            var length = Math.Min(_copyLength, count);
            var recent = _window.CopyRecent(_copyDistance, Math.Min(length, _copyDistance));
            count -= length;
            _copyLength -= length;
            while (length > recent.Length)
            {
                Array.Copy(recent, 0, buffer, offset, recent.Length);
                offset += recent.Length;
                length -= recent.Length;
                // Each repeat is written back to the window so a resumed copy still finds the
                // right bytes at the same distance.
                _window.Write(recent, 0, recent.Length);
            }

            Array.Copy(recent, 0, buffer, offset, length);
            offset += length;
            _window.Write(recent, 0, length);
        }

        /// <summary>
        /// Decodes and discards count bytes; returns false if the stream ended before all of them
        /// were produced.
        /// </summary>
        public bool SkipBytes(
            int count)
        {
            var buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0) count -= read;

            return count <= 0;
        }

        public void ReadToEnd()
        {
            var buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root one bit at a time, 0 to Zero and 1 to One, until it reaches a leaf.
        /// </summary>
        private static int DecodeSymbol(
            BitReader reader,
            HuffmanNode node)
        {
            while (node != null && !node.IsLeaf) node = reader.ReadBits(1) > 0 ? node.One : node.Zero;

            return node.Symbol;
        }

        /// <summary>
        /// Length value = table base for the symbol plus the given number of extra bits, read least
        /// significant first.
        /// </summary>
        private static int ReadLength(
            BitReader reader,
            int symbol)
        {
            DeflateTables.GetLengthBase(symbol, out var baseLength, out var extraBits);
            if (extraBits > 0) return baseLength + reader.ReadBits(extraBits);

            return baseLength;
        }

        private static int ReadDistance(
            BitReader reader,
            HuffmanNode root)
        {
            var symbol = DecodeSymbol(reader, root);
            var baseDistance = DeflateTables.DistanceBase[symbol];
            var extraBits = DeflateTables.DistanceExtraBits[symbol];
            if (extraBits <= 0) return baseDistance;

            var extra = reader.ReadBits(extraBits);
            return baseDistance + extra;
        }

        /// <summary>
        /// Reads the header counts (literal codes 257+5 bits, distance codes 1+5 bits, code-length
        /// codes 4+4 bits), then the 3-bit code-length code lengths in the order given by
        /// CodeLengthOrder. It builds a tree from those and uses it to decode both length sets in a
        /// single run, which is split into literal and distance codes.
        /// </summary>
        private void ReadDynamicTables(
            BitReader reader,
            out HuffmanCode[] literalCodes,
            out HuffmanCode[] distanceCodes)
        {
            var literalCount = reader.ReadBits(5) + 257;
            var distanceCount = reader.ReadBits(5) + 1;
            var codeLengthCount = reader.ReadBits(4) + 4;
            var order = DeflateTables.CodeLengthOrder;
            var codeLengths = new int[19];
            // Entries not listed in the header stay 0, so those code-length symbols get no code.
            for (var i = 0; i < codeLengthCount; i++) codeLengths[order[i]] = reader.ReadBits(3);

            var codeLengthRoot = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengths));
            // Literal and distance lengths are decoded as one sequence, so a repeat code may run
            // across the boundary between them.
            var lengths = ReadCodeLengths(reader, codeLengthRoot, literalCount + distanceCount);
            literalCodes = new HuffmanCode[literalCount];
            for (var i = 0; i < literalCount; i++) literalCodes[i].Length = lengths[i];

            DeflateTables.AssignCodes(literalCodes);
            distanceCodes = new HuffmanCode[distanceCount];
            for (var i = 0; i < distanceCount; i++) distanceCodes[i].Length = lengths[i + literalCount];

            DeflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Symbols 0-15 are literal lengths; 16 repeats the previous length 3-6 times, 17 gives
        /// 3-10 zeros and 18 gives 11-138 zeros. Example: 18 with extra bits 5 covers 16 entries.
        /// </summary>
        private static int[] ReadCodeLengths(
            BitReader reader,
            HuffmanNode root,
            int count)
        {
            var lengths = new int[count];
            for (var index = 0; index < count; index++)
            {
                var symbol = DecodeSymbol(reader, root);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    var repeat = reader.ReadBits(2) + 3;
                    if (index == 0 || index + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat.");

                    // Index is advanced by repeat - 1 afterwards because the for loop adds the
                    // final 1.
                    for (var i = 0; i < repeat; i++) lengths[index + i] = lengths[index - 1];

                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    var zeros = reader.ReadBits(3) + 3;
                    if (index + zeros > count)
                        throw new InvalidDataException("Invalid code length repeat.");

                    // No writes are needed here because a new int array is already all zeros.
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    var zeros = reader.ReadBits(7) + 11;
                    if (index + zeros > count)
                        throw new InvalidDataException("Invalid code length repeat.");

                    index += zeros - 1;
                }
            }

            return lengths;
        }
    }

    /// <summary>
    /// Delivers bits least-significant first from a byte stream, buffering up to a few bytes in
    /// _bits; BitPosition counts every bit consumed.
    /// </summary>
    private sealed class BitReader
    {
        private uint _bits;

        private int _offset;

        private int _validBits;

        private readonly Stream _input;

        internal long BitPosition;

        internal BitReader(
            Stream input)
        {
            _input = input;
        }

        /// <summary>
        /// Adds whole bytes above the valid bits until count unread bits are available, then masks
        /// them out. Example: _validBits 3, _offset 1, count 5: one byte is loaded (_validBits 11)
        /// and bits 1-5 are returned.
        /// </summary>
        internal int ReadBits(
            int count)
        {
            BitPosition += count;
            for (var t =
                     count - (_validBits - _offset);
                 t > 0;
                 t -= 8)
            {
                _bits |=
                    checked((uint)_input.ReadByte()) <<
                    _validBits;
                _validBits += 8;
            }

            var result = (int)(_bits >> _offset) &
                         ((1 << count) - 1);
            _offset += count;
            if (_validBits == _offset)
            {
                _validBits = _offset = 0;
                _bits = 0u;
                return result;
            }

            // Dropping whole consumed bytes keeps _validBits small, so the shift left stays inside
            // 32 bits.
            if (_offset >= 8)
            {
                _bits >>= _offset;
                _validBits -= _offset;
                _offset = 0;
            }

            return result;
        }

        /// <summary>
        /// Discards the unread bits of the partly used byte and counts them in BitPosition.
        /// </summary>
        internal void AlignToByte()
        {
            if (_validBits != _offset) BitPosition += _validBits - _offset;

            _validBits = _offset = 0;
            _bits = 0u;
        }

        /// <summary>
        /// Reads straight from the stream and bypasses the bit buffer, so it must only be called
        /// after AlignToByte; BitPosition grows by 8 for each byte actually read.
        /// </summary>
        internal void ReadBytes(
            byte[] buffer,
            int index,
            int count)
        {
            var num = _input.Read(buffer, index, count);
            BitPosition += num << 3;
        }
    }

    /// <summary>
    /// Fixed-size ring buffer holding the latest output; _windowEnd is the next write slot and
    /// always wraps to 0 at size.
    /// </summary>
    private sealed class SlidingWindow
    {
        private byte[] _window;

        private int _windowEnd;

        internal int size;

        internal long totalWritten;

        internal SlidingWindow(
            int windowSize)
        {
            size = windowSize;
            _window = new byte[windowSize];
        }

        internal void WriteByte(
            byte b)
        {
            _window[_windowEnd++] = b;
            if (_windowEnd >= size) _windowEnd = 0;
            totalWritten++;
        }

        internal void Write(
            byte[] value,
            int index,
            int count)
        {
            totalWritten += count;
            // When input is at least one full window, only its last size bytes are kept, stored
            // from slot 0.
            if (count >= size)
            {
                Array.Copy(value, index + count - size, _window, 0, size);
                _windowEnd = 0;
                return;
            }

            // Write that crosses the end of the array: the first part fills up to the end, and the
            // rest wraps to the start.
            if (_windowEnd + count > size)
            {
                var num2 = size - _windowEnd;
                var num = _windowEnd + count - size;
                Array.Copy(value, index, _window, _windowEnd, num2);
                Array.Copy(value, index + num2, _window, 0, num);
                _windowEnd = num;
                return;
            }

            Array.Copy(value, index, _window, _windowEnd, count);
            _windowEnd += count;
            if (_windowEnd == size) _windowEnd = 0;
        }

        /// <summary>
        /// Returns amount bytes that begin offset bytes before the newest. Example: size 10,
        /// _windowEnd 3, offset 5, amount 4: num2 is 2, so it copies slots 8-9 and then slots 0-1.
        /// </summary>
        internal byte[] CopyRecent(
            int offset,
            int amount)
        {
            var array = new byte[amount];
            if (_windowEnd >= offset)
            {
                Array.Copy(_window, _windowEnd - offset, array, 0, amount);
                return array;
            }

            var num2 = offset - _windowEnd;
            if (num2 < amount)
            {
                Array.Copy(_window, size - num2, array, 0, num2);
                Array.Copy(_window, 0, array, num2, amount - num2);
                return array;
            }

            Array.Copy(_window, size - num2, array, 0, amount);
            return array;
        }
    }

    /// <summary>
    /// Decodes the whole input into output in 80 KB chunks until Read returns 0.
    /// </summary>
    public static void Decompress(
        Stream input,
        Stream output)
    {
        var array = new byte[81920];
        var reader = new DecodingReader(input);
        while (true)
        {
            var num = reader.Read(array, 0, array.Length);
            if (num <= 0) break;
            output.Write(array, 0, num);
        }
    }
}
