/*
 * A growable int list, plus two plain holders: a tree node with a red flag, a weight and two
 * children, and a pair of start and end nodes.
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
            // When the array is full its capacity doubles, for example from 16 to 32.
            int[] newItems = new int[count*2];
            System.Array.Copy(items, 0, newItems, 0, count);
            items = newItems;
        }
        items[count] = value;
        // Returns the index where the value was stored, then increments count.
        return count++;
    }

    public int[] ToArray()
    {
        // Copies only the used slots, so the result's length equals Count.
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class TreeNode
{
    internal Boolean IsRed;

    internal ushort Weight;

    internal TreeNode Left;

    internal TreeNode Right;

}

internal sealed class NodeRange
{
    internal TreeNode Start;

    internal TreeNode End;

}
