/*
 * Stores ints in a list that grows by doubling its array, and defines nodes carrying a flag, a
 * symbol and two child links, plus a pair of such nodes.
 */
using System;

namespace LorraLia.CsScriptAuras;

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

    /// <summary>
    /// Returns the index the value went to; a full array is copied into one twice as large, so the
    /// 17th Add grows 16 slots to 32.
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
        return count++;
    }

    /// <summary>
    /// Copies only the first Count items, leaving out spare capacity.
    /// </summary>
    public int[] ToArray()
    {
        int[] array = new int[count];
        Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
internal sealed class TreeNode
{
    internal bool flag;

    internal ushort symbol;

    internal TreeNode left;

    internal TreeNode right;
}
internal sealed class NodePair
{
    internal TreeNode first;

    internal TreeNode second;
}
