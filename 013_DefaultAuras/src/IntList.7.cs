/*
 * Keeps a growable array of ints that stores each added value at the next slot and can copy out
 * the filled part; separately declares a node with a flag, a ushort key and two child links, and a
 * holder pairing two nodes.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count { get { return count; } }

    public int this[int index] { get { return items[index]; } }

    public IntList()
    {
        items = new int[16];
    }

    /// <summary>
    /// Returns the slot the value went into; a full array doubles first, so the seventeenth add
    /// grows capacity from 16 to 32 and returns 16.
    /// </summary>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        // Copies only the first count entries, so an empty list yields a zero-length array.
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class TreeNode
{
    internal bool IsRed;
    internal ushort Key;
    internal TreeNode Left;
    internal TreeNode Right;
}

internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
