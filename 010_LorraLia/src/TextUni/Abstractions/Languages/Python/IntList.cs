/*
 * Keeps a growable list of integers whose backing array doubles when full, alongside a two-child
 * node type and a holder for a root node and a current node.
 */
namespace TextUni.Abstractions.Languages.Python;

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
    [System.Runtime.CompilerServices.IndexerName("Item")]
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
    /// <summary>
    /// Grows only when every slot is used, so the seventeenth value turns 16 slots into 32; returns
    /// the index where the value landed.
    /// </summary>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] newItems = new int[count * 2];
            System.Array.Copy((System.Array)items, 0, (System.Array)newItems, 0, count);
            items = newItems;
        }
        items[count] = value;
        return count++;
    }
    /// <summary>
    /// Copies only the first Count values, leaving out spare capacity.
    /// </summary>
    public int[] ToArray()
    {
        int[] result = new int[count];
        System.Array.Copy((System.Array)items, 0, (System.Array)result, 0, count);
        return result;
    }
}
internal sealed class TreeNode
{
    internal bool flag;
    internal ushort id;
    internal TreeNode left;
    internal TreeNode right;
}

internal sealed class Tree
{
    internal TreeNode root;
    internal TreeNode current;
}
