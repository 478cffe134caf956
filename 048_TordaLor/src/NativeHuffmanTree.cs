internal sealed class IntList
{
    // constructors

    public IntList()
    {
        codes = new int[16];
    }

    // methods

    public int Add(int code)
    {
        if (count == codes.Length)
        {
            // Capacity doubles when full, so adds are amortized constant time; starting at 16
            // means count * 2 is never zero.
            var tmp = new int[count * 2];
            System.Array.Copy(codes, 0, tmp, 0, count);
            codes = tmp;
        }
        codes[count] = code;
        // Returns the slot the code went into, then advances count.
        return count++;
    }

    /// <summary>
    /// Copies only the first count entries, so the array matches Count exactly.
    /// </summary>
    public int[] ToArray()
    {
        var tmp = new int[count];
        System.Array.Copy(codes, 0, tmp, 0, count);
        return tmp;
    }

    // fields

    int[] codes;

    int count;

    public int Count
    {
        get
        {
            return count;
        }
    }

    public int this[int index]
    {
        get
        {
            return codes[index];
        }
    }
}

// represents a node of a huffman tree
internal sealed class HuffmanNode
{
    // constructors
    public HuffmanNode()
    {
    }

    /// <summary>
    /// leaf node or internal link node
    /// </summary>
    internal bool IsLeaf;

    /// <summary>
    /// for leaf nodes
    /// </summary>
    internal ushort Symbol;

    /// <summary>
    /// only for nodes
    /// </summary>
    internal HuffmanNode Left;

    /// <summary>
    /// only for nodes
    /// </summary>
    internal HuffmanNode Right;
}

internal sealed class TreePair
{
    internal HuffmanNode LiteralRoot;

    internal HuffmanNode DistanceRoot;

    public TreePair()
    {
    }
}
