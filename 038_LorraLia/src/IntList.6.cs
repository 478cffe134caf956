/// <summary>
/// A growable int buffer that doubles its backing array when full, plus a binary tree node with a
/// leaf flag and 16-bit symbol, and a holder for two nodes.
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

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Doubles capacity, e.g. 16 slots become 32.
            int[] newItems = new int[count * 2];
            System.Array.Copy(items, 0, newItems, 0, count);
            items = newItems;
        }
        items[count] = value;
        // Returns the index the value was stored at, then advances count.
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
