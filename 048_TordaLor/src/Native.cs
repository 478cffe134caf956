/*
 * Provides a growable int list that doubles its array when full, a binary tree node with a mark
 * flag and weight, and a two-node holder.
 */
#nullable enable
using System;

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
        if (count == items.Length)
        {
            // Capacity starts at 16, so doubling never stays at zero: 16 becomes 32, then 64.
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Returns the slot index just filled, then advances count.
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class TreeNode
{
    internal bool IsMarked;
    internal ushort Weight;
    internal TreeNode? Left;
    internal TreeNode? Right;
}

internal sealed class NodePair
{
    internal TreeNode? First;
    internal TreeNode? Second;
}
