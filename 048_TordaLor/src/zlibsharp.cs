/*
 * Decompresses a stream of stored and Huffman-coded blocks, decoding output on demand rather than
 * all at once. Inflater.Inflate pulls 80 KiB chunks from InflateStream.Read and writes them to the
 * output stream. InflateStream parses each block header through BitReader and then emits literals
 * and back-reference copies. Every emitted byte is also recorded in OutputWindow so later
 * back-references can copy earlier output. A copy that does not fit the caller's buffer is held in
 * copyLength and copyDistance and finished on the next Read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

/// <summary>
/// Growable int list: capacity starts at 16 and doubles when full, so the 17th Add moves 16 items
/// into a 32-slot array.
/// </summary>
internal sealed class IntList
{
	private int[] items;

	private int count;

	public int Count => count;

	public int this[int index] => items[index];

	public IntList()
	{
		items = new int[16];
	}

	/// <summary>
	/// Returns the slot the value was stored in, which is the count before the call.
	/// </summary>
	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] array = new int[count * 2];
			Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		int index = count;
		count = index + 1;
		return index;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
/// <summary>
/// A leaf carries Symbol; DecodeSymbol walks inner nodes, taking Right on a 1 bit and Left on a 0
/// bit.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Left;

	internal HuffmanNode Right;
}
internal sealed class HuffmanTables
{
	internal HuffmanNode LiteralTree;

	internal HuffmanNode DistanceTree;
}
internal sealed class Inflater
{
	/// <summary>
	/// Ends when Read returns 0, which happens only after the block flagged as last is exhausted.
	/// </summary>
	public static void Inflate(Stream input, Stream output)
	{
		byte[] buffer = new byte[81920];
		InflateStream stream = new InflateStream(input);
		while (true)
		{
			int read = stream.Read(buffer, 0, buffer.Length);
			if (read <= 0)
			{
				break;
			}
			output.Write(buffer, 0, read);
		}
	}

	public sealed class InflateStream
	{
		private readonly BitReader reader;

		private HuffmanTables tables;

		private bool isLastBlock;

		/// <summary>
		/// Bytes still to copy verbatim from the current type-6 block.
		/// </summary>
		private int storedRemaining;

		private long blockStart;

		private long blockEnd;

		private bool finished;

		/// <summary>
		/// Bytes of the current back-reference not yet copied because the caller's buffer filled;
		/// the next InflateBlock call resumes them first.
		/// </summary>
		private int copyLength;

		/// <summary>
		/// Set once symbol 256 ends a Huffman block; preset to true for type-6 blocks so the
		/// Huffman branch never runs for them.
		/// </summary>
		private bool blockDone;

		/// <summary>
		/// Ring of recent output; back-reference distances larger than its Size are rejected.
		/// </summary>
		private readonly OutputWindow window = new OutputWindow(32769);

		/// <summary>
		/// -1 means no block is active, so Read must parse a header before decoding.
		/// </summary>
		private int blockType = -1;

		private int copyDistance = -1;

		public InflateStream(Stream input)
		{
			reader = new BitReader(input);
		}

		/// <summary>
		/// Crosses block boundaries until count bytes are filled; it returns fewer only when the
		/// last block is exhausted.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0 || finished)
			{
				return 0;
			}
			int total = 0;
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
				int read = InflateBlock(buffer, offset + total, count - total);
				// Zero output means the block has nothing left (a drained stored block or one that
				// hit 256), so the next header must be read.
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

		/// <summary>
		/// Header is one last-block bit and four type bits. Returns false without reading once the
		/// previous header had the last-block flag.
		/// </summary>
		private bool ReadBlockHeader()
		{
			if (isLastBlock)
			{
				return false;
			}
			blockStart = reader.Position;
			isLastBlock = reader.ReadBits(1) > 0;
			blockType = reader.ReadBits(4);
			if (blockType == 6)
			{
				reader.AlignToByte();
				// The stored length follows the byte boundary as 16 bits XOR-masked with 0x8571.
				int length = reader.ReadBits(16) ^ 0x8571;
				storedRemaining = length;
				tables = null;
				blockDone = true;
			}
			else if (blockType == 14)
			{
				storedRemaining = 0;
				// Type 14 reuses shared prebuilt trees; type 1 builds trees from lengths sent in
				// the stream.
				tables = gqcrkhuioz.kvqvqlxfjl;
				blockDone = false;
			}
			else if (blockType == 1)
			{
				ReadDynamicTables(reader, out var literalLengths, out var distanceLengths);
				storedRemaining = 0;
				tables = gqcrkhuioz.tfulqbpocq(literalLengths, distanceLengths);
				blockDone = false;
			}
			else
			{
				throw new InvalidDataException("Unknown block type.");
			}
			blockEnd = reader.Position;
			return true;
		}

		/// <summary>
		/// Returns the number of bytes written into buffer, which is 0 only when the block yields
		/// nothing more.
		/// </summary>
		private int InflateBlock(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (blockType == 6)
			{
				if (storedRemaining > 0)
				{
					int length = Math.Min(count, storedRemaining);
					reader.ReadRaw(buffer, offset, length);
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
				if (count > 0)
				{
					do
					{
						int symbol = DecodeSymbol(reader, tables.LiteralTree);
						// After 256 this call may still return earlier bytes; the next call then
						// sees blockDone and returns 0.
						blockDone = symbol == 256;
						if (blockDone)
						{
							break;
						}
						if (symbol < 256)
						{
							buffer[offset] = (byte)symbol;
							offset++;
							window.WriteByte((byte)symbol);
							count--;
							continue;
						}
						if (symbol <= 285)
						{
							int length = DecodeLength(reader, symbol);
							int distance = DecodeDistance(reader, tables.DistanceTree);
							// Distance must point inside data the window still holds.
							if (distance < 1 || distance > window.Size)
							{
								throw new InvalidDataException("Invalid back-reference distance.");
							}
							copyDistance = distance;
							copyLength = length;
							CopyMatch(buffer, ref offset, ref count);
						}
					}
					while (count > 0);
				}
			}
			blockEnd = reader.Position;
			return offset - start;
		}

		/// <summary>
		/// Example: distance 2 and length 5 after output "ab" gives chunk "ab". The loop writes
		/// "ab" twice, then the tail writes "a", producing "ababa". This reproduces overlapping
		/// copies because the chunk repeats with period equal to the distance.
		/// </summary>
		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(copyLength, count);
			byte[] chunk = window.ReadBack(copyDistance, Math.Min(length, copyDistance));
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

		/// <summary>
		/// Returns true only if all count bytes were decoded and discarded, and false if the stream
		/// ended first.
		/// </summary>
		public bool SkipBytes(int count)
		{
			byte[] array = new byte[1024];
			int num;
			while (count > 0 && (num = Read(array, 0, Math.Min(1024, count))) > 0)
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

		private static int DecodeSymbol(BitReader bits, HuffmanNode node)
		{
			while (node != null && !node.IsLeaf)
			{
				node = ((bits.ReadBits(1) > 0) ? node.Right : node.Left);
			}
			// A bit path with no node behind it throws rather than returning a symbol.
			if (node == null)
			{
				throw new InvalidDataException("Invalid Huffman code.");
			}
			return node.Symbol;
		}

		/// <summary>
		/// Base length and extra-bit count come from gqcrkhuioz.tfulqbpoct; the extra bits are
		/// added to the base.
		/// </summary>
		private static int DecodeLength(BitReader bits, int symbol)
		{
			gqcrkhuioz.tfulqbpoct(symbol, out var baseLength, out var extraBits);
			if (extraBits > 0)
			{
				return baseLength + bits.ReadBits(extraBits);
			}
			return baseLength;
		}

		private static int DecodeDistance(BitReader bits, HuffmanNode tree)
		{
			int code = DecodeSymbol(bits, tree);
			if (code >= gqcrkhuioz.kvqvqlxfjp.Length || code >= gqcrkhuioz.kvqvqlxfjq.Length)
			{
				throw new InvalidDataException("Invalid distance code.");
			}
			int baseDistance = gqcrkhuioz.kvqvqlxfjp[code];
			int extraBits = gqcrkhuioz.kvqvqlxfjq[code];
			if (extraBits <= 0)
			{
				return baseDistance;
			}
			int extra = bits.ReadBits(extraBits);
			return baseDistance + extra;
		}

		/// <summary>
		/// Counts come from 5 bits plus 257, 5 bits plus 1, and 4 bits plus 4. The 3-bit
		/// code-length lengths go into slots given by the order table, and unsent slots stay 0.
		/// Literal and distance lengths are decoded as one run and then split, so a repeat can span
		/// both.
		/// </summary>
		private void ReadDynamicTables(BitReader bits, out gqcrkhuipb[] literalLengths, out gqcrkhuipb[] distanceLengths)
		{
			int literalCount = bits.ReadBits(5) + 257;
			int distanceCount = bits.ReadBits(5) + 1;
			int codeLengthCount = bits.ReadBits(4) + 4;
			int[] order = gqcrkhuioz.kvqvqlxfjm;
			int[] codeLengths = new int[19];
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengths[order[i]] = bits.ReadBits(3);
			}
			HuffmanNode codeLengthTree = gqcrkhuioz.tfulqbpocr(gqcrkhuioz.tfulqbpoco(codeLengths));
			int[] lengths = ReadCodeLengths(bits, codeLengthTree, literalCount + distanceCount);
			literalLengths = new gqcrkhuipb[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalLengths[i].kvqvqlxfjr = lengths[i];
			}
			gqcrkhuioz.tfulqbpocp(literalLengths);
			distanceLengths = new gqcrkhuipb[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceLengths[i].kvqvqlxfjr = lengths[i + literalCount];
			}
			gqcrkhuioz.tfulqbpocp(distanceLengths);
		}

		/// <summary>
		/// Symbols 0–15 are lengths. 16 repeats the previous length 3–6 times, 17 skips 3–10
		/// entries, and 18 skips 11–138 entries. Skipped entries stay 0 from array initialisation,
		/// so 18 with extra value 5 leaves 16 zeros.
		/// </summary>
		private static int[] ReadCodeLengths(BitReader bits, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			for (int index = 0; index < count; index++)
			{
				int symbol = DecodeSymbol(bits, tree);
				if (symbol < 16)
				{
					lengths[index] = symbol;
					continue;
				}
				if (symbol == 16)
				{
					int repeat = bits.ReadBits(2) + 3;
					if (index == 0 || index + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					for (int i = 0; i < repeat; i++)
					{
						lengths[index + i] = lengths[index - 1];
					}
					// One less than repeat, because the for loop adds the last step.
					index += repeat - 1;
				}
				else if (symbol == 17)
				{
					int repeat = bits.ReadBits(3) + 3;
					if (index + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					index += repeat - 1;
				}
				else if (symbol == 18)
				{
					int repeat = bits.ReadBits(7) + 11;
					if (index + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					index += repeat - 1;
				}
			}
			return lengths;
		}
	}

	/// <summary>
	/// Bits are read least-significant first. bitCount is the number of bits loaded, bitOffset the
	/// number consumed, and Position the total bits consumed.
	/// </summary>
	private sealed class BitReader
	{
		private uint bitBuffer;

		private int bitOffset;

		private int bitCount;

		private readonly Stream stream;

		internal long Position;

		internal BitReader(Stream input)
		{
			stream = input;
		}

		internal int ReadBits(int count)
		{
			Position += count;
			// Example: with bitCount 8, bitOffset 5 and count 7, one byte is loaded and bitCount
			// becomes 16. Bits 5–11 are returned, then 12 bits are shifted out, leaving bitCount
			// 4.
			for (int missing = count - (bitCount - bitOffset); missing > 0; missing -= 8)
			{
				// At end of stream ReadByte returns -1, and the checked cast throws
				// OverflowException.
				bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
				bitCount += 8;
			}
			int value = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
			bitOffset += count;
			if (bitCount == bitOffset)
			{
				bitCount = bitOffset = 0;
				bitBuffer = 0u;
				return value;
			}
			if (bitOffset >= 8)
			{
				bitBuffer >>= bitOffset;
				bitCount -= bitOffset;
				bitOffset = 0;
			}
			return value;
		}

		/// <summary>
		/// Refills stop once enough bits are held, so fewer than 8 bits remain, all from the
		/// current byte. Discarding them reaches the next byte boundary.
		/// </summary>
		internal void AlignToByte()
		{
			if (bitCount != bitOffset)
			{
				Position += bitCount - bitOffset;
			}
			bitCount = bitOffset = 0;
			bitBuffer = 0u;
		}

		internal void ReadRaw(byte[] buffer, int offset, int count)
		{
			int read = stream.Read(buffer, offset, count);
			// Position advances by eight bits per byte actually read.
			Position += read << 3;
		}
	}

	/// <summary>
	/// position is the next write index; the newest byte sits just before it.
	/// </summary>
	private sealed class OutputWindow
	{
		private readonly byte[] buffer;

		private int position;

		internal int Size;

		internal long TotalWritten;

		internal OutputWindow(int size)
		{
			Size = size;
			buffer = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			buffer[position++] = value;
			if (position >= Size)
			{
				position = 0;
			}
			TotalWritten++;
		}

		internal void Write(byte[] data, int offset, int count)
		{
			TotalWritten += count;
			// Only the last Size bytes are kept, laid out oldest-first from index 0, so position 0
			// is the next slot to overwrite.
			if (count >= Size)
			{
				Array.Copy(data, offset + count - Size, buffer, 0, Size);
				position = 0;
				return;
			}
			// Example: Size 10, position 8 and count 5 put 2 bytes at the end and 3 at the start,
			// leaving position at 3.
			if (position + count > Size)
			{
				int firstPart = Size - position;
				int secondPart = position + count - Size;
				Array.Copy(data, offset, buffer, position, firstPart);
				Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
				position = secondPart;
				return;
			}
			Array.Copy(data, offset, buffer, position, count);
			position += count;
			if (position == Size)
			{
				position = 0;
			}
		}

		/// <summary>
		/// Example: Size 10, position 3, distance 5 and length 4 gives wrapped 2. The result is two
		/// bytes from index 8, then two from index 0.
		/// </summary>
		internal byte[] ReadBack(int distance, int length)
		{
			byte[] array = new byte[length];
			if (position >= distance)
			{
				Array.Copy(buffer, position - distance, array, 0, length);
				return array;
			}
			int wrapped = distance - position;
			if (wrapped < length)
			{
				Array.Copy(buffer, Size - wrapped, array, 0, wrapped);
				Array.Copy(buffer, 0, array, wrapped, length - wrapped);
			}
			else
			{
				Array.Copy(buffer, Size - wrapped, array, 0, length);
			}
			return array;
		}
	}
}
