/*
 * A growable int list that doubles its array when full, plus binary tree nodes where terminal
 * nodes carry a symbol and inner nodes link two children.
 */
using System;

internal sealed class IntList
{
    private int[] items;

    private int count;

    public int Count => count;

    [System.Runtime.CompilerServices.IndexerName("at")]
    public int this[int index] => items[index];

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Capacity starts at 16, so count is never zero here and doubling always grows the
            // array.
            int[] array = new int[count * 2];
            Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = value;
        // Returns the slot the value went into, then advances count.
        return count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        Array.Copy(items, 0, array, 0, count);
        return array;
    }
}

internal sealed class TreeNode
{
    internal bool IsTerminal;

    internal ushort Symbol;

    internal TreeNode Left;

    internal TreeNode Right;
}

internal sealed class NodePair
{
    internal TreeNode First;

    internal TreeNode Second;
}
