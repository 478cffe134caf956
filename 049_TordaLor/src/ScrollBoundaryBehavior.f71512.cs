/*
 * Defines a growable list of ints, a binary tree node carrying a leaf flag and a ushort symbol
 * with left and right children, and a holder for two such nodes.
 */
#nullable disable
internal sealed class IntList
{
    private int[] items;
    private int count;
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
            return items[index];
        }
    }

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        // When the array is full, capacity doubles (for example 16 to 32) and the existing items
        // are copied over; the return value is the index just written.
        if (count == items.Length)
        {
            int[] array = new int[count * 2];
            System.Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        System.Array.Copy(items, 0, array, 0, count);
        return array;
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
