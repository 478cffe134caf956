/*
 * Holds a list of ints that grows as needed, a binary tree node with a leaf flag and ushort value,
 * and a holder for two nodes.
 */
using System;

internal sealed class GrowableIntList
{
    private int[] items;
    private int count;

    public int Count => count;

    public int this[int index] => items[index];

    public GrowableIntList()
    {
        items = new int[16];
    }

    /// <summary>
    /// Returns the index the value was stored at; when all slots are full, capacity doubles, so the
    /// 17th value moves storage from 16 to 32 slots.
    /// </summary>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] array = new int[count * 2];
            Array.Copy(items, array, count);
            items = array;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        Array.Copy(items, array, count);
        return array;
    }
}

internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Value;
    internal TreeNode Left;
    internal TreeNode Right;
}

internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
