/*
 * Provides a growable integer list whose backing array doubles when full, a binary tree node
 * holding a terminal flag, a 16-bit symbol and two children, a static lookup from a few integer
 * codes to fixed negative values, and a holder for two tree nodes.
 */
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
            // Valid indices run from 0 to Count - 1.
            return items[index];
        }
    }

    public IntList()
    {
        items = new int[16];
    }

    /// <summary>
    /// Appends the value and returns its index; when full, capacity doubles, so the 17th Add grows
    /// the array from 16 to 32, copies 16 items, stores at index 16 and returns 16.
    /// </summary>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] a = new int[count * 2];
            Array.Copy(items, 0, a, 0, count);
            items = a;
        }

        items[count] = value;
        return count++;
    }

    /// <summary>
    /// Returns a copy trimmed to Count, so later Adds do not change it.
    /// </summary>
    public int[] ToArray()
    {
        int[] a = new int[count];
        Array.Copy(items, 0, a, 0, count);
        return a;
    }


}
internal sealed class TreeNode
{
    internal bool isTerminal;

    internal ushort symbol;

    internal TreeNode left;

    internal TreeNode right;
    /// <summary>
    /// Only the listed codes map to their own values, so 48 gives -5; every other code gives -1.
    /// </summary>
    internal static int MapCode(int code)
    {
        switch (code)
        {
            case 35:
                {
                    return -63;
                }
            case 44:
                {
                    return -24;
                }
            case 47:
                {
                    return -64;
                }
            case 48:
                {
                    return -5;
                }
            case 49:
                {
                    return -57;
                }
            case 52:
                {
                    return -18;
                }
            case 56:
                {
                    return -9;
                }
            case 57:
                {
                    return -59;
                }
            case 59:
                {
                    return -58;
                }
            default:
                {
                    return -1;
                }
        }
    }
}
internal sealed class NodePair
{
    internal TreeNode first;

    internal TreeNode second;

}
