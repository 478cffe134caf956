/*
 * Builds deflate's fixed Huffman tables and length and distance base tables, and provides helpers
 * to derive code lengths from frequencies, assign canonical codes, build decoding trees and
 * run-length encode code lengths. Frequencies go through BuildLengths, a package-merge, to
 * per-symbol lengths; CreateCodes turns lengths into canonical codes; BuildTrees turns code arrays
 * into bit-by-bit trees of HuffmanNode. EncodeLength and EncodeDistance map match lengths and
 * distances to a code plus extra bits, and GetLengthBaseAndBits reverses the length step. All
 * tables are static and are filled once by the static constructor, and IntList is the growable
 * buffer the run-length encoder writes into.
 */
using System;

/// <summary>
/// Huffman code tables and tree helpers used by deflate.
/// </summary>
internal sealed class HuffmanTables
{
    #region Literal Table

    /// <summary>
    /// Fixed literal/length codes for symbols 0..287, filled by the static constructor;
    /// CountEncodedBits reads their lengths.
    /// </summary>
    internal static HuffmanCode[] LiteralCodes;

    #endregion

    #region Distance Table

    /// <summary>
    /// Fixed distance codes: 32 entries, each 5 bits long, with the code equal to the symbol.
    /// </summary>
    internal static HuffmanCode[] DistanceCodes;

    #endregion

    #region Fixed Trees

    /// <summary>
    /// Decoding trees built from the two fixed tables when the type is initialized.
    /// </summary>
    internal static HuffmanTrees FixedTrees;

    #endregion

    #region Code Length Order

    /// <summary>
    /// Permutation of the 19 code-length symbols 0..18.
    /// </summary>
    internal static readonly int[] CodeLengthOrder = new int[19]
    {
        16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
    };

    #endregion

    #region Tables For Deflate

    /// <summary>
    /// Smallest match length for each length code 257..285, indexed by code - 257; it must stay
    /// ascending for EncodeLength's binary search.
    /// </summary>
    internal static readonly int[] LengthBase = new int[29]
    {
        0x3,  0x4,  0x5,  0x6,  0x7,  0x8,  0x9,  0xa,  0xb,  0xd,
        0xf,  0x11, 0x13, 0x17, 0x1b, 0x1f, 0x23, 0x2b, 0x33, 0x3b,
        0x43, 0x53, 0x63, 0x73, 0x83, 0xa3, 0xc3, 0xe3, 0x102
    };
    /// <summary>
    /// The static constructor sets 0 for indices 0..7 and 28, rising from 1 to 5 across indices
    /// 8..27.
    /// </summary>
    internal static readonly int[] LengthExtraBits = new int[29];
    /// <summary>
    /// Smallest distance for each distance code 0..29, ascending for EncodeDistance's binary
    /// search.
    /// </summary>
    internal static readonly int[] DistanceBase = new int[30]
    {
        0x1,    0x2,    0x3,    0x4,    0x5,    0x7,    0x9,    0xd,    0x11,   0x19,
        0x21,   0x31,   0x41,   0x61,   0x81,   0xc1,   0x101,  0x181,  0x201,  0x301,
        0x401,  0x601,  0x801,  0xc01,  0x1001, 0x1801, 0x2001, 0x3001, 0x4001, 0x6001
    };
    /// <summary>
    /// The static constructor sets 0 for codes 0..3, then 1 to 13 across codes 4..29.
    /// </summary>
    internal static readonly int[] DistanceExtraBits = new int[30];

    #endregion

    #region Static constructor

    static HuffmanTables()
    {
        // length codes get one more extra bit every four codes, starting at the ninth
        int lengthExtraBits = 0;
        // Indices 8..11 get 1 and 12..15 get 2, up to 24..27 getting 5; index 28 (length 258) is
        // not touched and stays 0. Example: code 269 (index 12) has base 19 and 2 extra bits,
        // covering 19..22.
        for (int i = 8; i < 28; i++)
        {
            if (i % 4 == 0)
                lengthExtraBits++;
            LengthExtraBits[i] = lengthExtraBits;
        }

        // distance codes get one more extra bit every two codes, starting at the fifth
        int distanceExtraBits = 0;
        // Codes 4 and 5 get 1, and 6 and 7 get 2, up to 28 and 29 getting 13. Example: code 13 has
        // base 97 and 5 extra bits, covering 97..128.
        for (int i = 4; i < 30; i++)
        {
            if (i % 2 == 0)
                distanceExtraBits++;
            DistanceExtraBits[i] = distanceExtraBits;
        }

        // construct the Literal Codes Table
        LiteralCodes = new HuffmanCode[288];
        // Symbols 0..143 get 8-bit codes from 0x30, 144..255 get 9-bit codes from 0x190, 256..279
        // get 7-bit codes from 0, and 280..287 get 8-bit codes from 192; BuildNode reads each code
        // most significant bit first.
        for (int i = 0; i <= 143; i++)
        {
            LiteralCodes[i].Code = 0x30 + i;
            LiteralCodes[i].Length = 8;
        }

        for (int i = 144; i <= 255; i++)
        {
            LiteralCodes[i].Code = 0x190 + i - 144;
            LiteralCodes[i].Length = 9;
        }

        for (int i = 256; i <= 279; i++)
        {
            LiteralCodes[i].Code = i - 256;
            LiteralCodes[i].Length = 7;
        }

        for (int i = 280; i <= 287; i++)
        {
            LiteralCodes[i].Code = 192 + i - 280;
            LiteralCodes[i].Length = 8;
        }

        // construct the distance table
        DistanceCodes = new HuffmanCode[32];
        for (int i = 0; i < 32; i++)
        {
            DistanceCodes[i].Code = i;
            DistanceCodes[i].Length = 5;
        }

        // FixedTrees depends on both tables above, so this step must stay last.
        FixedTrees = BuildTrees(LiteralCodes, DistanceCodes);
    }

    #endregion

    #region Code helpers

    /// <summary>
    /// Sums element-wise products; weights must be at least as long as values. Example: values
    /// {2,3} and weights {8,7} give 37.
    /// </summary>
    internal static int DotProduct(int[] values, int[] weights)
    {
        int sum = 0;
        for (int i = 0; i < values.Length; i++)
            sum += values[i]*weights[i];
        return sum;
    }

    /// <summary>
    /// Bit cost of the given symbol counts under the fixed codes, excluding extra bits; the arrays
    /// may be at most 288 and 32 long.
    /// </summary>
    internal static int CountEncodedBits(int[] literalCounts, int[] distanceCounts)
    {
        int bits = 0;
        for (int i = 0; i < literalCounts.Length; i++)
            bits += literalCounts[i]*LiteralCodes[i].Length;
        for (int i = 0; i < distanceCounts.Length; i++)
            bits += distanceCounts[i]*DistanceCodes[i].Length;
        return bits;
    }

    /// <summary>
    /// A length of 0 leaves that symbol's Code at 0, because AssignCanonicalCodes skips it.
    /// </summary>
    internal static
        HuffmanCode[]
    CreateCodes(int[] lengths)
    {
        HuffmanCode[] codes
            = new HuffmanCode[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
            codes[i].Length = lengths[i];
        AssignCanonicalCodes(codes);
        return codes;
    }

    /// <summary>
    /// Shorter codes come first, and within one length symbols take consecutive codes in index
    /// order. An empty array throws at codes[0], and lengths must not be negative.
    /// </summary>
    internal static void AssignCanonicalCodes(HuffmanCode[] codes)
    {
        // count up codes by bit length
        int maxLength = codes[0].Length;
        for (int i = 1; i < codes.Length; i++)
        {
            if (maxLength < codes[i].Length)
                maxLength = codes[i].Length;
        }

        int[] lengthCounts = new int[maxLength + 1];
        for (int i = 0; i < codes.Length; i++)
            lengthCounts[codes[i].Length]++;
        int[] nextCodes = new int[maxLength + 1];
        int code = 0;
        // Clearing the count for length 0 keeps unused symbols from shifting the first code of
        // length 1.
        lengthCounts[0] = 0;

        for (int bits = 1; bits <= maxLength; bits++)
        {
            // Addition binds tighter than the shift, so each start is (previous start + count of
            // previous length) << 1. Example: lengths {2,1,3,3} give starts 0, 2 and 6 for lengths
            // 1, 2 and 3, so the symbols get 10, 0, 110 and 111.
            code = code + lengthCounts[bits - 1] << 1;
            nextCodes[bits] = code;
        }

        for (int i = 0; i < codes.Length; i++)
        {
            int length = codes[i].Length;
            if (length != 0)
                codes[i].Code = nextCodes[length]++;
        }
    }

    #endregion

    #region Trees

    internal static
        HuffmanTrees
    BuildTrees(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
    {
        return new HuffmanTrees {
            Literal = BuildTree(literalCodes),
            Distance = BuildTree(distanceCodes)
        };
    }

    /// <summary>
    /// Only codes with positive length enter the tree; if there are none, the root is an inner node
    /// with no children. Symbol indices are stored as ushort.
    /// </summary>
    internal static HuffmanNode BuildTree(HuffmanCode[] codes)
    {
        int count = 0;
        CodeEntry[] entries = new CodeEntry[codes.Length];
        for (int i = 0; i < codes.Length; i++)
        {
            if (codes[i].Length <= 0)
                continue;
            CodeEntry entry = new CodeEntry {
                Code = codes[i],
                Index = (ushort)i
            };
            entries[count++] = entry;
        }

        return BuildNode(entries, count, 0, 0);
    }

    /// <summary>
    /// An entry whose whole code equals prefix at this depth makes the node a leaf holding its
    /// symbol; every other entry is sent to the zero or one side by its next bit.
    /// </summary>
    private static HuffmanNode BuildNode(CodeEntry[] entries, int count, int prefix, int depth)
    {
        HuffmanNode node = new HuffmanNode();

        CodeEntry[] ones = new CodeEntry[count];
        CodeEntry[] zeros = new CodeEntry[count];
        node.IsLeaf = false;
        int oneCount = 0,
            zeroCount = 0;
        for (int i = 0; i < count; i++)
        {
            CodeEntry entry = entries[i];
            if (entry.Code.Code == prefix && entry.Code.Length == depth)
            {
                node.IsLeaf = true;
                node.Value = entry.Index;
                continue;
            }

            // Shift binds tighter than &, so this is (code >> shift) & 1. Example: code 110 (6,
            // length 3) gives bits 1, 1 and 0 at depths 0 to 2, and at depth 3 prefix equals 6, so
            // that node becomes its leaf.
            int bit = entry.Code.Code >> ((entry.Code.Length - depth) - 1) & 0x01;
            if (bit == 0)
                zeros[zeroCount++] = entry;
            else
                ones[oneCount++] = entry;
        }

        // At a leaf, any entries already sorted into zeros or ones are dropped, because no
        // children are built.
        if (!node.IsLeaf)
        {
            if (zeroCount > 0)
                node.ZeroChild = BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
            if (oneCount > 0)
                node.OneChild = BuildNode(ones, oneCount, (prefix << 1) | 0x1, depth + 1);
        }

        return node;
    }

    #endregion

    #region Tables For Deflate

    /// <summary>
    /// Expects code in 257..285.
    /// </summary>
    internal static void GetLengthBaseAndBits(int code, out int baseLength, out int extraBits)
    {
        baseLength = LengthBase[code - 257];
        extraBits = LengthExtraBits[code - 257];
    }

    internal static void EncodeLength(int length, out int code, out int extraValue, out int extraBits)
    {
        // On a miss, ~index is the insertion point, and one less is the largest base below length.
        // Example: length 20 gives insertion point 13 and index 12, so code 269 with extra value 1
        // in 2 bits. Length 258 hits index 28 exactly, giving code 285 with no extra bits. Lengths
        // below 3 give index -1 and throw.
        int index = Array.BinarySearch(LengthBase, length);
        if (index < 0)
            index = ~index - 1;

        code = index + 257;
        extraValue = length - LengthBase[index];
        extraBits = LengthExtraBits[index];
    }

    internal static void EncodeDistance(int distance, out int code, out int extraValue, out int extraBits)
    {
        // Uses the same lookup over DistanceBase, and the index is the code. Example: distance 100
        // finds base 97 at index 13, so code 13 with extra value 3 in 5 bits.
        int index = Array.BinarySearch(DistanceBase, distance);
        if (index < 0)
            index = ~index - 1;

        code = index;
        extraBits = DistanceExtraBits[index];
        extraValue = distance - DistanceBase[index];
    }

    #endregion

    #region Code lengths

    /// <summary>
    /// Returns one length per input symbol, with 0 for any symbol whose frequency is zero.
    /// </summary>
    internal static int[] BuildLengths(int[] frequencies, int maxBits)
    {
        return PackageMerge.ComputeLengths(frequencies, maxBits);
    }

    internal static int[] BuildLengths(int[] frequencies)
    {
        return PackageMerge.ComputeLengths(frequencies, 15);
    }

    /// <summary>
    /// Number of extra bits following repeat codes 16, 17 and 18; any other symbol gets 0.
    /// </summary>
    internal static int RepeatCodeBits(int code)
    {
        switch (code)
        {
            case 16: return 2;
            case 17: return 3;
            case 18: return 7;
            default: return 0;
        }
    }

    /// <summary>
    /// Run-length encodes a range of code lengths using the repeat codes 16, 17 and 18.
    /// </summary>
    /// <param name="lengths">
    /// The code lengths to encode
    /// </param>
    /// <param name="offset">
    /// The offset in the array to encode from
    /// </param>
    /// <param name="count">
    /// The number of lengths to encode
    /// </param>
    /// <returns>
    /// The encoded sequence; each repeat code is followed by its repeat count value
    /// </returns>
    internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
    {
        IntList result = new IntList();

        int position = 0;
        while (position < count)
        {
            int zeroRun, length, repeat;

            if (lengths[offset + position] == 0)
            {
                // Check the number of subsequently following codes for value 0.
                zeroRun = 0;
                // Counts the run including the current zero, stopping at the range end, at 138 or
                // at the first non-zero entry.
                while (true)
                {
                    zeroRun++;
                    if (position + zeroRun >= count || zeroRun >= 138 || lengths[offset + position + zeroRun] != 0)
                        break;
                }

                // Runs of one or two zeros are written as plain zeros. Example: 12 zeros give 18
                // then 1.
                if (zeroRun < 3)
                {
                    if (zeroRun >= 1)
                        result.Add(0);
                    if (zeroRun >= 2)
                        result.Add(0);
                }
                else if (zeroRun < 11)
                { // repeat zeros 3..10 times
                    result.Add(17);
                    result.Add(zeroRun - 3);
                }
                else
                { // repeat zeros 11..138 times
                    result.Add(18);
                    result.Add(zeroRun - 11);
                }

                position += zeroRun;
            }
            else
            {
                length = lengths[offset + position++];
                result.Add(length);

                repeat = 0;
                // Looks at no more than six following copies, the range of code 16. Example: five
                // 5s give 5, 16, 1.
                while (position + repeat < count && repeat < 6 && lengths[offset + position + repeat] == length)
                    repeat++;

                // Fewer than three copies are not consumed; later passes write them one at a time,
                // so 5,5,5 comes out as 5,5,5.
                if (repeat >= 3)
                {
                    // repeat the previous length 3..6 times
                    result.Add(16);
                    result.Add(repeat - 3);

                    position += repeat;
                }
            }
        }

        return result.ToArray();
    }

    #endregion

    #region Private Types

    private sealed class PackageMerge
    {
        /// <summary>
        /// Sorts frequencies with their original indices, drops zeros, computes lengths for the
        /// rest and scatters them back so result[i] matches frequencies[i]. A single used symbol
        /// gets length 1.
        /// </summary>
        internal static int[] ComputeLengths(int[] frequencies, int maxBits)
        {
            // collect the initial indices of the codes
            int[] indices = new int[frequencies.Length];
            for (int i = 0; i < indices.Length; i++)
                indices[i] = i;
            int[] sorted = new int[frequencies.Length];
            Array.Copy(frequencies, sorted, frequencies.Length);

            // sort the frequencies together with their indices
            Array.Sort(sorted, indices);

            // cut the zero frequencies at the left
            // since they get no Huffman code
            int firstUsed = 0;
            while (firstUsed < sorted.Length && sorted[firstUsed] == 0)
                ++firstUsed;
            int[] used = new
                int[sorted.Length - firstUsed];
            Array.Copy(sorted, firstUsed, used, 0, used.Length);

            // compute the code lengths
            int[] lengths;
            if (used.Length == 0)
                lengths = new int[0];
            else if (used.Length == 1)
                lengths = new int[] { 1 };
            else lengths = ComputeSortedLengths(used, maxBits);

            // put the lengths back to their initial places
            int[] result = new int[frequencies.Length];
            for (int i = 0; i < lengths.Length; i++)
                result[indices[i + firstUsed]] = lengths[i];

            return result;
        }

        /// <summary>
        /// Expects at least two ascending weights. Level 0 is the weights, and each higher level
        /// merges the pairwise sums of the level below with the weights. The backward pass takes
        /// 2n-2 items from the top level, so that level must hold that many.
        /// </summary>
        private static int[] ComputeSortedLengths(int[] weights, int maxBits)
        {
            int symbolCount = weights.Length;
            int[] packages = new int[weights.Length/2];
            for (int i = 0; i < packages.Length; i++)
                packages[i] = weights[i*2] + weights[i*2+1];

            int[][] levels = new int[maxBits][];
            levels[0] = weights;

            for (int level = 1; level < maxBits; level++)
            {
                int[] merged = MergeSorted(packages, weights);

                packages = new int[merged.Length/2];
                for (int k = 0; k < packages.Length; k++)
                    packages[k] = merged[k*2] + merged[k*2+1];

                levels[level] = merged;
            }

            int[] lengths = new int[symbolCount];

            int active = symbolCount - 1;
            for (int level = maxBits - 1; level >= 0; level--)
            {
                int[] items = levels[level];
                int packageCount = 0,
                    symbol = 0;
                // Each item equal to the next symbol's weight adds one to that symbol's length,
                // and the other items are packages that set how many pairs the next lower level
                // gives. Example: weights {1,2,3} with maxBits 2 end as lengths {2,2,1}.
                for (int item = 0; item < active*2; item++)
                {
                    if (symbol < weights.Length && weights[symbol] == items[item])
                    {
                        lengths[symbol]++;
                        symbol++;
                    }
                    else packageCount++;
                }

                active = packageCount;
            }

            return lengths;
        }

        /// <summary>
        /// On ties the second array's item comes first, so weights stay ahead of equal packages, as
        /// the scan in ComputeSortedLengths needs.
        /// </summary>
        private static int[] MergeSorted(int[] first, int[] second)
        {
            int firstIndex = 0;
            int secondIndex = 0;

            int[] merged = new int[first.Length + second.Length];

            while (true)
            {
                if (firstIndex >= first.Length || secondIndex >= second.Length)
                    break;
                if (first[firstIndex] < second[secondIndex])
                    merged[firstIndex + secondIndex] = first[firstIndex++];
                else
                    merged[firstIndex + secondIndex] = second[secondIndex++];
            }

            for (; firstIndex < first.Length; firstIndex++)
                merged[firstIndex + secondIndex] = first[firstIndex];

            for (; secondIndex < second.Length; secondIndex++)
                merged[firstIndex + secondIndex] = second[secondIndex];

            return merged;
        }
    }

    /// <summary>
    /// Keeps each code with its symbol index while BuildNode partitions.
    /// </summary>
    private struct CodeEntry
    {
        internal HuffmanCode Code;
        internal ushort Index;
    }

    #endregion
}

/// <summary>
/// Starts at 16 slots and doubles when full; Add returns the new item's index, and ToArray copies
/// only the first Count values.
/// </summary>
internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count
    {
        get { return count; }
    }

    public int this[int index]
    {
        get { return items[index]; }
    }

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] grown = new int[count*2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        int index = count++;
        return index;
    }

    public int[] ToArray()
    {
        int[] result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

/// <summary>
/// A leaf holds its symbol in Value; an inner node has a null child wherever no code continues.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Value;
    internal HuffmanNode ZeroChild;
    internal HuffmanNode OneChild;
}

/// <summary>
/// The literal/length and distance decoding trees kept together.
/// </summary>
internal sealed class HuffmanTrees
{
    internal HuffmanNode Literal;
    internal HuffmanNode Distance;
}
