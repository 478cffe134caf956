using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Zero;
    internal HuffmanNode One;
}

internal sealed class DeflateTrees
{
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;
}

internal sealed class Inflater
{
    /// <summary>
    ///     Decompresses the Data and writes it to the given Stream
    /// </summary>
    /// <param name="input">The Stream to read the compressed data from</param>
    /// <param name="output">The Stream to write the decompressed data to</param>
    public static void CopyInflated(Stream input, Stream output)
    {
        // Pulls decompressed bytes through an 81920-byte buffer until Read returns 0, which
        // happens only once the final block is fully drained.
        var data = new byte[81920];
        var inZip = new InflateStream(input);
        while (true)
        {
            int size = inZip.Read(data, 0, data.Length);
            if (size <= 0)
            {
                break;
            }

            output.Write(data, 0, size);
        }
    }

    public sealed class InflateStream
    {
        private readonly BitReader inputBuffer;
        private DeflateTrees trees;
        private bool lastBlock;
        private int storedLength;
        private long blockStart;
        private long blockPosition;
        private bool nomoreinput;
        private int copyLength;
        private bool blockEnded;
        private readonly OutputWindow buf = new OutputWindow(32769);
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateStream(Stream baseInputStream)
        {
            inputBuffer = new BitReader(baseInputStream);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || nomoreinput)
            {
                return 0;
            }

            int totalRead = 0;
            while (totalRead < count)
            {
                if (blockType < 0)
                {
                    // A block type of -1 means no block is open. ReadBlockHeader returns false
                    // only after the block flagged as last has been consumed.
                    nomoreinput = !ReadBlockHeader();
                }

                if (blockType < 0 && !nomoreinput)
                {
                    continue;
                }

                if (nomoreinput)
                {
                    break;
                }

                int read = InflateBlock(buffer, offset + totalRead,
                    count - totalRead);
                if (read > 0)
                {
                    totalRead += read;
                }
                else
                {
                    // InflateBlock returning 0 means the current block has nothing left. Resetting
                    // the type forces the next pass to read a new header.
                    blockType = -1;
                }
            }

            return totalRead;
        }

        private bool ReadBlockHeader()
        {
            if (lastBlock)
            {
                return false;
            }

            blockStart = inputBuffer.position;
            // Each header is one last-block bit followed by a 4-bit type. Only 8 (stored), 6
            // (fixed trees) and 14 (dynamic trees) are handled.
            lastBlock = inputBuffer.ReadBits(1) > 0;
            blockType = inputBuffer.ReadBits(4);
            if (blockType == 8)
            {
                inputBuffer.AlignToByte();
                // The stored length is the next 16 bits after byte alignment, XORed with a
                // constant. No complement field follows it.
                storedLength = inputBuffer.ReadBits(16) ^ 36148;
                trees = null;
                // Marking a stored block as ended keeps InflateBlock out of the symbol-decoding
                // branch. Its end is detected when storedLength reaches 0.
                blockEnded = true;
            }
            else if (blockType == 6)
            {
                storedLength = 0;
                trees = HuffmanTables.FixedTrees;
                blockEnded = false;
            }
            else if (blockType == 14)
            {
                ReadDynamicTrees(inputBuffer, out var literalCodes, out var distanceCodes);
                storedLength = 0;
                trees = HuffmanTables.CreateTrees(literalCodes, distanceCodes);
                blockEnded = false;
            }

            blockPosition = inputBuffer.position;
            return true;
        }

        private int InflateBlock(byte[] buffer, int offset, int count)
        {
            int oldPos = offset;
            if (blockType == 8)
            {
                if (storedLength > 0)
                {
                    int toflush = Math.Min(count, storedLength);
                    inputBuffer.ReadBytes(buffer, offset, toflush);
                    // Stored bytes still go into the window, because a later compressed block may
                    // refer back to them.
                    buf.WriteBytes(buffer, offset, toflush);
                    storedLength -= toflush;
                    count -= toflush;
                    offset += toflush;
                }
            }
            else if (!blockEnded)
            {
                // A match cut short by a full output buffer is finished here first, before any new
                // symbol is decoded.
                if (copyLength > 0)
                {
                    CopyFromWindow(buffer, ref offset, ref count);
                }

                if (count > 0)
                {
                    do
                    {
                        int tmp = DecodeInt(inputBuffer, trees.LiteralTree);
                        // Symbol 256 ends the block. Values below 256 are literals and 257..285
                        // start a length/distance pair.
                        blockEnded = tmp == 256;
                        if (blockEnded)
                        {
                            break;
                        }

                        if (tmp < 256)
                        {
                            buffer[offset++] = (byte)tmp;
                            buf.WriteByte((byte)tmp);
                            count--;
                            continue;
                        }

                        if (tmp <= 285)
                        {
                            int length = DecodeLength(inputBuffer, tmp);
                            int distance = DecodeDistance(inputBuffer, trees.DistanceTree);
                            // The distance and the remaining length are kept in fields so that a
                            // copy interrupted by count reaching 0 can resume on the next Read.
                            copyDistance = distance;
                            copyLength = length;
                            CopyFromWindow(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }

            blockPosition = inputBuffer.position;
            return offset - oldPos;
        }

        private void CopyFromWindow(byte[] buffer, ref int offset, ref int count)
        {
            int toCopy = Math.Min(copyLength, count);
            // The copy source is capped at the distance, so an overlapping match repeats that
            // chunk. For example, distance 1 with length 5 fetches one byte and writes it five
            // times.
            byte[] tmp = buf.GetHistory(copyDistance, Math.Min(toCopy, copyDistance));
            count = count - toCopy;
            copyLength -= toCopy;
            while (toCopy > tmp.Length)
            {
                Array.Copy(tmp, 0, buffer, offset, tmp.Length);
                offset = offset + tmp.Length;
                toCopy -= tmp.Length;
                // Each chunk is written back to the window so history stays in step with the
                // output, including across resumed copies.
                buf.WriteBytes(tmp, 0, tmp.Length);
            }

            Array.Copy(tmp, 0, buffer, offset, toCopy);
            offset = offset + toCopy;
            buf.WriteBytes(tmp, 0, toCopy);
        }

        public bool SkipBytes(int count)
        {
            byte[] buf = new byte[1024];
            int read;
            while (count > 0 &&
                   (read = Read(buf, 0,
                       Math.Min(1024, count))) > 0)
            {
                count -= read;
            }

            // Returns false when the stream ends before count bytes have been skipped.
            return count <= 0;
        }

        public void Flush()
        {
            var buf = new byte[1024];
            while (true)
            {
                if (Read(buf, 0, 1024) <= 0)
                {
                    return;
                }
            }
        }

        private static int DecodeInt(BitReader input, HuffmanNode ptr)
        {
            while (ptr != null && !ptr.IsLeaf)
            {
                // A 1 bit takes the One branch. One bit is consumed per tree level until a leaf is
                // reached.
                ptr = input.ReadBits(1) > 0 ? ptr.One : ptr.Zero;
            }

            return ptr.Symbol;
        }

        private static int DecodeLength(BitReader input, int symbol)
        {
            int length, bits;
            HuffmanTables.GetLengthBase(symbol, out length, out bits);
            if (bits <= 0)
            {
                return length;
            }

            return length + input.ReadBits(bits);
        }

        private static int DecodeDistance(BitReader input, HuffmanNode tree)
        {
            int code = DecodeInt(input, tree);
            int distance = HuffmanTables.DistanceBase[code];
            int bits = HuffmanTables.DistanceExtraBits[code];
            if (bits <= 0)
            {
                return distance;
            }

            return distance + input.ReadBits(bits);
        }

        private void ReadDynamicTrees(BitReader input, out HuffmanCode[] lengthCode, out HuffmanCode[] distanceCode)
        {
            // The field widths are 5, 5 and 4 bits, giving 257..288 literal/length codes, 1..32
            // distance codes and 4..19 code-length codes.
            int numLitCodes = input.ReadBits(5) + 257;
            int numDistCodes = input.ReadBits(5) + 1;
            int numCodes = input.ReadBits(4) + 4;
            int[] codeOrder = HuffmanTables.CodeLengthOrder;
            int[] codeLengths = new int[19];
            int i = 0;
            while (i < numCodes)
            {
                // Code-length lengths arrive in CodeLengthOrder order. Any entries not sent stay
                // 0.
                codeLengths[codeOrder[i]] = input.ReadBits(3);
                i++;
            }

            HuffmanNode ptr = HuffmanTables.BuildTree(HuffmanTables.CreateCodes(codeLengths));
            // Literal and distance lengths are read as one sequence, so a repeat code can run
            // across the boundary between them.
            int[] total = ReadCodeLengths(input, ptr, numLitCodes + numDistCodes);
            lengthCode = new HuffmanCode[numLitCodes];
            i = 0;
            while (i < numLitCodes)
            {
                lengthCode[i].Length = total[i];
                i++;
            }

            HuffmanTables.AssignCodes(lengthCode);

            distanceCode = new HuffmanCode[numDistCodes];
            i = 0;
            while (i < numDistCodes)
            {
                distanceCode[i].Length = total[i + numLitCodes];
                i++;
            }

            HuffmanTables.AssignCodes(distanceCode);
        }

        private static int[] ReadCodeLengths(BitReader input, HuffmanNode codeTree,
            int numberOf)
        {
            int i = 0;
            var lengths = new int[numberOf];
            while (i < numberOf)
            {
                int code = DecodeInt(input, codeTree);
                int textLength;
                int k;
                if (code < 16)
                {
                    lengths[i] = code;
                }
                else if (code == 16)
                {
                    textLength = input.ReadBits(2) + 3;
                    for (k = 0; k < textLength; k++)
                    {
                        // Code 16 repeats the previous length 3..6 times.
                        lengths[i + k] = lengths[i - 1];
                    }

                    i += textLength - 1;
                }
                else if (code == 17)
                {
                    textLength = input.ReadBits(3) + 3;
                    // Codes 17 (3..10) and 18 (11..138) mean runs of zero lengths. The array is
                    // already zero, so only the index advances.
                    i += textLength - 1;
                }
                else if (code == 18)
                {
                    textLength = input.ReadBits(7) + 11;
                    i += textLength - 1;
                }

                // Together with the adjustments above, this advances past the whole run.
                i++;
            }

            return lengths;
        }
    }

    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitOffset;
        private int bitCount;
        private readonly Stream input;
        internal long position;

        internal BitReader(Stream input)
        {
            this.input = input;
        }

        internal int ReadBits(int count)
        {
            // position counts bits, not bytes.
            position += count;

            // Bits are read least-significant first. Whole bytes are loaded above the unread bits
            // until count bits are available.
            for (int toLoad = count - (bitCount - bitOffset);
                 toLoad > 0;
                 toLoad -= 8)
            {
                bitBuffer |=
                    checked((uint)input.ReadByte()) <<
                    bitCount;
                bitCount += 8;
            }

            int bitMask = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);

            bitOffset += count;

            if (bitCount == bitOffset)
            {
                bitCount = bitOffset = 0;
                bitBuffer = 0;
                return bitMask;
            }

            if (bitOffset >= 8)
            {
                // Consumed whole bytes are shifted out so that bitOffset stays below 8 and a
                // 16-bit read still fits in the 32-bit buffer.
                bitBuffer >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }

            return bitMask;
        }

        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                // The unread bits left in the buffer are counted as consumed and then dropped.
                position = position + (bitCount - bitOffset);
            }

            bitCount = bitOffset = 0;

            bitBuffer = 0;
        }

        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int cnt = input.Read(buffer, offset, count);
            // Advances by the number of bytes actually returned, times 8.
            position += cnt << 3;
        }
    }

    private sealed class OutputWindow
    {
        private readonly byte[] window;
        private int windowEnd;
        internal int windowSize;

        internal long totalWritten;

        internal OutputWindow(int size)
        {
            // 32769 bytes is enough to hold any of the 32768 back-references a distance can reach.
            windowSize = size;
            window = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            window[windowEnd++] = value;
            if (windowEnd >= windowSize)
            {
                windowEnd = 0;
            }

            totalWritten++;
        }

        internal void WriteBytes(byte[] data, int offset, int count)
        {
            totalWritten += count;
            if (count >= windowSize)
            {
                // When a write is at least as long as the window, only its last windowSize bytes
                // are kept, starting at index 0.
                Array.Copy(data, offset + count - windowSize, window, 0, windowSize);
                windowEnd = 0;
                return;
            }

            if (windowEnd + count > windowSize)
            {
                int toCopy = windowSize - windowEnd;
                int newWindowEnd = windowEnd + count - windowSize;
                Array.Copy(data, offset, window, windowEnd, toCopy);
                Array.Copy(data, offset + toCopy, window, 0, newWindowEnd);
                windowEnd = newWindowEnd;
                return;
            }

            Array.Copy(data, offset, window, windowEnd, count);
            windowEnd += count;
            if (windowEnd == windowSize)
            {
                windowEnd = 0;
            }
        }

        internal byte[] GetHistory(int distance, int length)
        {
            int tmp;
            var res = new byte[length];
            // distance counts back from windowEnd. Reaching back past index 0 wraps to the end of
            // the array, so the result may be split across two copies.
            if (windowEnd < distance)
            {
                tmp = distance - windowEnd;
                if (tmp < length)
                {
                    Array.Copy(window, windowSize - tmp, res, 0, tmp);
                    Array.Copy(window, 0, res, tmp, length - tmp);
                }
                else
                {
                    Array.Copy(window, windowSize - tmp, res, 0, length);
                }
            }
            else
            {
                Array.Copy(window, windowEnd - distance, res, 0, length);
            }

            return res;
        }
    }
}

internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform
{
    public XorCipher()
    {
        LegalKeySizesValue = new[] { new KeySizes(128, 128, 0) };
        KeySize = 128;
        LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
        BlockSize = 128;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey,
        byte[] rgbIV)
    {
        // The Key and IV getters return copies of fixed 16-byte arrays. The caller's bytes
        // overwrite the front of those copies and are then stored back. Longer input makes CopyTo
        // throw, and shorter input leaves the remaining bytes as they were.
        var key = Key;
        rgbKey.CopyTo(key, 0);
        Key = key;
        var iv = IV;
        rgbIV.CopyTo(iv, 0);
        IV = iv;
        // Encryptor and decryptor are the same object and do the same thing, because XOR undoes
        // itself.
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey,
        byte[] rgbIV)
    {
        var key = Key;
        rgbKey.CopyTo(key, 0);
        Key = key;
        var iv = IV;
        rgbIV.CopyTo(iv, 0);
        IV = iv;
        return this;
    }

    public override void GenerateIV()
    {
        var b = new byte[16];
        RandomNumberGenerator.Fill(b);
        IV = b;
    }

    public override void GenerateKey()
    {
        var b = new byte[16];
        RandomNumberGenerator.Fill(b);
        Key = b;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset,
        int inputCount, byte[] outputBuffer, int outputOffset)
    {
        int keyLength = Key.Length;
        int ivLength = IV.Length;
        for (int i = 0; i < inputCount; i++)
        {
            // Each IV byte selects which key byte is XORed in. For example, IV[0] = 35 selects
            // Key[35 % 16] = Key[3].
            int tv = IV[i % ivLength];
            // i restarts at 0 on every call, so the IV pattern lines up only when each call starts
            // on a 16-byte boundary of the stream.
            outputBuffer[i + outputOffset] =
                (byte)(inputBuffer[i + inputOffset] ^
                       Key[tv % keyLength]);
        }

        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer,
        int inputOffset, int inputCount)
    {
        var c = new byte[inputCount];
        TransformBlock(inputBuffer, inputOffset, inputCount, c, 0);
        return c;
    }

    public bool CanReuseTransform => true;

    public bool CanTransformMultipleBlocks =>
        true;

    public int InputBlockSize => 16;

    public int OutputBlockSize => 16;
}
