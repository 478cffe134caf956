/*
 * Decompresses a bit-packed block stream made of stored blocks and Huffman-coded blocks that use
 * either fixed code tables or tables sent in the stream. InflateReader pulls bits through
 * BitReader, reads a block header whenever blockType is -1, and then fills the caller's buffer
 * from that block. Every output byte is also written to OutputWindow, so later back-references can
 * copy earlier output. A match or stored run that does not fit in the caller's buffer stays in
 * copyLength or storedRemaining and is resumed on the next Read. Decompress drives Read in
 * 81920-byte chunks until it returns 0.
 */
using System;
using System.IO;

internal sealed class DeflateDecoder
{
	public sealed class InflateReader
	{
		private DeflateDecoder.BitReader bitReader;

		private HuffmanTables tables;

		/// <summary>
		/// Set from the first header bit; once it is true, the next header request returns false,
		/// which ends the stream.
		/// </summary>
		private bool isFinalBlock;

		private int storedRemaining;

		private long blockStartBits;

		private long bitsRead;

		private bool endOfStream;

		/// <summary>
		/// Bytes of a back-reference at copyDistance not yet emitted, carried across Read calls
		/// when the caller's buffer fills mid-match.
		/// </summary>
		private int copyLength;

		/// <summary>
		/// True once a coded block decodes symbol 256; stored blocks set it at once, so only
		/// storedRemaining governs them.
		/// </summary>
		private bool blockEnded;

		/// <summary>
		/// History of the most recent 32769 output bytes; any back-reference distance above this is
		/// rejected.
		/// </summary>
		private DeflateDecoder.OutputWindow window = new DeflateDecoder.OutputWindow(32769);

		/// <summary>
		/// -1 means a new header must be read before more data; Read resets it to -1 when a block
		/// yields no bytes.
		/// </summary>
		private int blockType = -1;

		private int copyDistance = -1;

		public InflateReader(Stream input)
		{
			bitReader = new DeflateDecoder.BitReader(input);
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
				// Repeats until a block type is set or ReadBlockHeader reports that the final
				// block is already done.
				while (blockType < 0 && !endOfStream)
				{
					endOfStream = !ReadBlockHeader();
				}
				if (endOfStream)
				{
					break;
				}
				int read = ReadBlockData(buffer, offset + total, count - total);
				// Zero bytes means the current block is exhausted, so the next pass reads a new
				// header.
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
			if (isFinalBlock)
			{
				return false;
			}
			blockStartBits = bitReader.TotalBits;
			// Layout: one final-flag bit, then a 4-bit type, where 4 is stored, 6 uses the shared
			// fixed tables and 1 carries its own code lengths.
			isFinalBlock = bitReader.ReadBits(1) > 0;
			blockType = bitReader.ReadBits(4);
			if (blockType == 4)
			{
				// Stored data starts on a byte boundary, so unread bits of the current byte are
				// dropped before the 16-bit length.
				bitReader.AlignToByte();
				int length = bitReader.ReadBits(16) ^ 0x9A3B;
				storedRemaining = length;
				tables = null;
				blockEnded = true;
			}
			else if (blockType == 6)
			{
				storedRemaining = 0;
				tables = DeflateStatics.FixedTables;
				blockEnded = false;
			}
			else if (blockType == 1)
			{
				ReadDynamicCodes(bitReader, out var literalCodes, out var distanceCodes);
				storedRemaining = 0;
				tables = DeflateStatics.BuildTables(literalCodes, distanceCodes);
				blockEnded = false;
			}
			bitsRead = bitReader.TotalBits;
			return true;
		}

		private int ReadBlockData(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (blockType == 4)
			{
				if (storedRemaining > 0)
				{
					int length = Math.Min(count, storedRemaining);
					bitReader.ReadBytes(buffer, offset, length);
					window.Write(buffer, offset, length);
					storedRemaining -= length;
					offset += length;
				}
			}
			else if (!blockEnded)
			{
				// Finish any match left over from a previous call before decoding new symbols.
				if (copyLength > 0)
				{
					CopyMatch(buffer, ref offset, ref count);
				}
				if (count > 0)
				{
					do
					{
						int symbol = DecodeSymbol(bitReader, tables.LiteralRoot);
						// 256 ends the block, 0-255 are literal bytes and 257-285 start a
						// length/distance match.
						blockEnded = symbol == 256;
						if (blockEnded)
						{
							break;
						}
						if (symbol < 256)
						{
							buffer[offset++] = (byte)symbol;
							window.WriteByte((byte)symbol);
							count--;
							continue;
						}
						if (symbol <= 285)
						{
							int length = ReadLengthValue(bitReader, symbol);
							int distance = ReadDistance(bitReader, tables.DistanceRoot);
							// The distance must point inside the window; e.g. distance 40000 is
							// rejected because the window holds 32769 bytes.
							if (distance < 1 || distance > window.windowSize || length < 0)
							{
								throw new InvalidDataException("Invalid back-reference in compressed data.");
							}
							copyDistance = distance;
							copyLength = length;
							// Emits what fits in count and leaves the rest in copyLength for the
							// next call.
							CopyMatch(buffer, ref offset, ref count);
						}
					}
					while (count > 0);
				}
			}
			bitsRead = bitReader.TotalBits;
			return offset - start;
		}

		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(copyLength, count);
			// History is capped at distance bytes, so an overlapping match repeats that span:
			// distance 3, length 7 over "abc" copies 3, 3, then 1 byte, giving "abcabca".
			byte[] history = window.ReadHistory(copyDistance, Math.Min(length, copyDistance));
			count -= length;
			copyLength -= length;
			while (length > history.Length)
			{
				Array.Copy(history, 0, buffer, offset, history.Length);
				offset += history.Length;
				length -= history.Length;
				// Each chunk also goes into the window, keeping the ring position in step with the
				// output.
				window.Write(history, 0, history.Length);
			}
			Array.Copy(history, 0, buffer, offset, length);
			offset += length;
			window.Write(history, 0, length);
		}

		/// <summary>
		/// Discards count decoded bytes in 1024-byte pieces; returns false if the stream ends
		/// first.
		/// </summary>
		public bool SkipBytes(int count)
		{
			byte[] buffer = new byte[1024];
			int num;
			while (count > 0 && (num = Read(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= num;
			}
			return count <= 0;
		}

		public void Drain()
		{
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, 1024) > 0)
			{
			}
		}

		/// <summary>
		/// Walks the tree one bit per level, with 1 going right, until it reaches a leaf; a missing
		/// child means no code matches those bits, so it throws.
		/// </summary>
		private static int DecodeSymbol(DeflateDecoder.BitReader reader, HuffmanNode node)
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

		private static int ReadLengthValue(DeflateDecoder.BitReader reader, int symbol)
		{
			DeflateStatics.GetLengthBase(symbol, out var lengthBase, out var extraBits);
			if (extraBits > 0)
			{
				return lengthBase + reader.ReadBits(extraBits);
			}
			return lengthBase;
		}

		/// <summary>
		/// The symbol is checked against both tables before indexing; the result is the base plus
		/// that many extra bits.
		/// </summary>
		private static int ReadDistance(DeflateDecoder.BitReader reader, HuffmanNode root)
		{
			int symbol = DecodeSymbol(reader, root);
			if (symbol >= DeflateStatics.DistanceBase.Length || symbol >= DeflateStatics.DistanceExtraBits.Length)
			{
				throw new InvalidDataException("Invalid distance code in compressed data.");
			}
			int distanceBase = DeflateStatics.DistanceBase[symbol];
			int extraBits = DeflateStatics.DistanceExtraBits[symbol];
			if (extraBits > 0)
			{
				int extra = reader.ReadBits(extraBits);
				return distanceBase + extra;
			}
			return distanceBase;
		}

		private void ReadDynamicCodes(DeflateDecoder.BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
		{
			// Counts are biased: 5 bits + 257 literal/length codes, 5 bits + 1 distance codes, and
			// 4 bits + 4 code-length codes, read in CodeLengthOrder's permuted order; unsent
			// entries stay 0.
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = DeflateStatics.CodeLengthOrder;
			int[] codeLengths = new int[19];
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengths[order[i]] = reader.ReadBits(3);
			}
			HuffmanNode codeLengthTree = DeflateStatics.BuildTree(DeflateStatics.CreateCodes(codeLengths));
			// Literal and distance lengths are decoded as one run, so a repeat may cross the
			// boundary; the run is then split at literalCount.
			int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
			literalCodes = new HuffmanCode[literalCount];
			for (int j = 0; j < literalCount; j++)
			{
				literalCodes[j].Length = lengths[j];
			}
			DeflateStatics.AssignCodes(literalCodes);
			distanceCodes = new HuffmanCode[distanceCount];
			for (int k = 0; k < distanceCount; k++)
			{
				distanceCodes[k].Length = lengths[k + literalCount];
			}
			DeflateStatics.AssignCodes(distanceCodes);
		}

		/// <summary>
		/// Symbols 0-15 are lengths; 16 repeats the previous length 3-6 times, 17 leaves 3-10 zeros
		/// and 18 leaves 11-138 zeros, relying on the array's default 0. A run that would pass
		/// count throws, and so does 16 at index 0, since no length precedes it.
		/// </summary>
		private static int[] ReadCodeLengths(DeflateDecoder.BitReader reader, HuffmanNode root, int count)
		{
			int[] array = new int[count];
			for (int i = 0; i < count; i++)
			{
				int symbol = DecodeSymbol(reader, root);
				if (symbol < 16)
				{
					array[i] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					if (i == 0 || i + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat in compressed data.");
					}
					for (int j = 0; j < repeat; j++)
					{
						array[i + j] = array[i - 1];
					}
					// Minus one because the for loop adds the final step.
					i += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					if (i + zeros > count)
					{
						throw new InvalidDataException("Invalid code length repeat in compressed data.");
					}
					i += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					if (i + zeros > count)
					{
						throw new InvalidDataException("Invalid code length repeat in compressed data.");
					}
					i += zeros - 1;
				}
			}
			return array;
		}
	}

	/// <summary>
	/// Reads bits LSB-first: bytes are appended above the bits already held, bitPosition counts the
	/// consumed bits and TotalBits counts all bits handed out.
	/// </summary>
	private sealed class BitReader
	{
		private uint bitBuffer;

		private int bitPosition;

		private int bitCount;

		private Stream stream;

		internal long TotalBits;

		internal BitReader(Stream input)
		{
			stream = input;
		}

		internal int ReadBits(int count)
		{
			TotalBits += count;
			int num;
			for (num = count - (bitCount - bitPosition); num > 0; num -= 8)
			{
				// The checked cast makes ReadByte's -1 at end of stream throw OverflowException.
				bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
				bitCount += 8;
			}
			// Example: buffer 0b10110110, bitPosition 2, count 3 gives 0b101101 & 0b111 = 0b101.
			int result = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
			bitPosition += count;
			// When every loaded bit is consumed, the buffer resets; otherwise, once 8 or more bits
			// are consumed, they are shifted out so the 32-bit buffer has room for new bytes.
			if (bitCount == bitPosition)
			{
				bitPosition = (bitCount = 0);
				bitBuffer = 0u;
			}
			else if (bitPosition >= 8)
			{
				bitBuffer >>= bitPosition;
				bitCount -= bitPosition;
				bitPosition = 0;
			}
			return result;
		}

		internal void AlignToByte()
		{
			// Counts the skipped unread bits in TotalBits and clears the buffer; because bytes are
			// loaded whole, the stream is left on a byte boundary.
			if (bitCount != bitPosition)
			{
				TotalBits += bitCount - bitPosition;
			}
			bitCount = (bitPosition = 0);
			bitBuffer = 0u;
		}

		internal void ReadBytes(byte[] buffer, int offset, int count)
		{
			// Reads straight from the stream, so it belongs after AlignToByte; any bits still
			// buffered would otherwise be bypassed.
			int num = stream.Read(buffer, offset, count);
			TotalBits += num << 3;
		}
	}

	/// <summary>
	/// Ring buffer of the last windowSize output bytes, where position is the next slot to write.
	/// </summary>
	private sealed class OutputWindow
	{
		private byte[] buffer;

		private int position;

		internal int windowSize;

		internal long TotalWritten;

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
			TotalWritten++;
		}

		internal void Write(byte[] source, int offset, int count)
		{
			TotalWritten += count;
			// A write at least as long as the window keeps only its last windowSize bytes and
			// restarts the ring at 0.
			if (count >= windowSize)
			{
				Array.Copy(source, offset + count - windowSize, buffer, 0, windowSize);
				position = 0;
			}
			else if (position + count > windowSize)
			{
				// Wrapping write: e.g. windowSize 10, position 8, count 5 puts 2 bytes at the end
				// and 3 at the start, leaving position 3.
				int num = windowSize - position;
				int rest = position + count - windowSize;
				Array.Copy(source, offset, buffer, position, num);
				Array.Copy(source, offset + num, buffer, 0, rest);
				position = rest;
			}
			else
			{
				Array.Copy(source, offset, buffer, position, count);
				position += count;
				if (position == windowSize)
				{
					position = 0;
				}
			}
		}

		/// <summary>
		/// Returns count bytes starting distance back from position, wrapping to the ring's end;
		/// e.g. windowSize 10, position 2, distance 5, count 4 reads slots 7, 8, 9, then 0.
		/// </summary>
		internal byte[] ReadHistory(int distance, int count)
		{
			byte[] array = new byte[count];
			if (position < distance)
			{
				int num = distance - position;
				if (num < count)
				{
					Array.Copy(buffer, windowSize - num, array, 0, num);
					Array.Copy(buffer, 0, array, num, count - num);
				}
				else
				{
					Array.Copy(buffer, windowSize - num, array, 0, count);
				}
			}
			else
			{
				Array.Copy(buffer, position - distance, array, 0, count);
			}
			return array;
		}
	}

	public static void Decompress(Stream input, Stream output)
	{
		byte[] array = new byte[81920];
		InflateReader reader = new InflateReader(input);
		while (true)
		{
			int num = reader.Read(array, 0, array.Length);
			if (num <= 0)
			{
				break;
			}
			output.Write(array, 0, num);
		}
	}
}
