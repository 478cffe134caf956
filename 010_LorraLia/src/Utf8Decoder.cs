/*
 * Holds a growable list of ints plus simple binary tree node and node-pair types.
 */
using System;

internal sealed class IntList
{
    public int Count => count;

    public int this[int index] => arr[index];

    public IntList()
    {
        arr = new int[16];
    }

    public int Add(int value)
    {
        // When full, capacity doubles, so 16 slots become 32 on the seventeenth add.
        if (count == arr.Length)
        {
            int[] array = new int[count * 2];
            Array.Copy(arr, 0, array, 0, count);
            arr = array;
        }
        arr[count] = value;
        // Returns the slot index used, then increments the count.
        return count++;
    }

    public int[] ToArray()
    {
        // Copies only the used slots, so the length equals Count.
        int[] array = new int[count];
        Array.Copy(arr, 0, array, 0, count);
        return array;
    }

    private int[] arr;
    private int count;
}

internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort
        Code;

    internal TreeNode Left;
    internal TreeNode
        Right;

    public TreeNode() { }
}

internal sealed class NodePair
{
    internal TreeNode Left;
    internal TreeNode Right;
    public NodePair() { }
}
