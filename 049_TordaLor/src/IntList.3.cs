/// <summary>
/// Keeps an append-only, growable array of ints, and declares plain node types for a binary tree
/// whose leaves carry a ushort symbol, plus a holder for two nodes.
/// </summary>
internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count { get { return count; } }

    public int this[int index] { get { return items[index]; } }

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Doubles capacity, for example from 16 to 32. The count is at least 16 here, so the
            // new size is never zero.
            int[] grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        // Returns the index the value was stored at, and only then increments the count.
        return count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;
}

internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
