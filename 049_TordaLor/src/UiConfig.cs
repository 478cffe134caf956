/*
 * Holds a growable int list that starts with 16 slots and doubles when full, and plain node types
 * with a leaf flag, symbol and two child links, plus a pair of nodes.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public IntList()
    {
        items = new int[16];
    }

    public int Count
    {
        get { return count; }
    }

    public int this[int index]
    {
        get { return items[index]; }
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Capacity is never below 16, so doubling always grows it, for example from 16 to 32.
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        // Returns the slot just filled before advancing count, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        // Copies only the filled slots.
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;

    public TreeNode()
    {
    }
}

internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;

    public NodePair()
    {
    }
}
