/*
 * A growable list of ints that doubles its array when full, plus a binary tree node with a leaf
 * flag and ushort symbol, and a holder for two such nodes.
 */
using System;

internal sealed class IntList
{
    public int this[int index] { get { return items[index]; } }

    public int Count { get { return count; } }

    public IntList() { items = new int[16]; }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Capacity starts at 16, so doubling never yields zero: 16, 32, 64.
            int[] a = new int[count * 2];
            Array.Copy(items, 0, a, 0, count);
            items = a;
        }

        items[count] = value;
        // Returns the index the value was stored at, then increments the count.
        return count++;
    }

    public int[] ToArray()
    {
        int[] a = new int[count];
        Array.Copy(items, 0, a, 0, count);
        return a;
    }

    private int[] items;
    private int count;
}

internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left, Right;
}

internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
