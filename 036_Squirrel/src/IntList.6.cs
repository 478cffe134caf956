/*
 * A growable list of ints that doubles its backing array when full, plus plain node classes for a
 * binary tree whose leaves hold a ushort symbol.
 */
using System;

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
            // Doubling from the starting 16 slots, the 17th Add grows the array to 32.
            int[] array = new int[count * 2];
            System.Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = value;
        // Returns the new value's index before incrementing, so the first Add returns 0.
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
    internal TreeNode Left;

    internal TreeNode Right;
}
