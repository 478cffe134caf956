/*
 * Keeps an int list that doubles its backing array when full, plus field-only nodes for a binary
 * tree with a leaf flag and ushort value, and a holder for two nodes.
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

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Starting from 16 slots, adding the 17th value grows the array to 32.
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Returns the slot the value was stored in, then advances the count.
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
