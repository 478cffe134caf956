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
            // Capacity doubles when full (16, 32, 64…); it starts at 16, so it never doubles from
            // zero.
            int[] newArray = new int[count * 2];
            System.Array.Copy(items, 0, newArray, 0, count);
            items = newArray;
        }
        items[count] = value;
        // Returns the slot just written, then advances count, so the first Add yields 0 and later
        // ones 1, 2, 3.
        return count++;
    }

    public int[] ToArray()
    {
        // Only used slots are copied, so the result length equals Count.
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class TrieNode
{
    internal bool IsTerminal;
    internal ushort symbol;
    internal TrieNode Child;
    internal TrieNode Sibling;
}

internal sealed class NodePair
{
    internal TrieNode Left;
    internal TrieNode Right;
}
