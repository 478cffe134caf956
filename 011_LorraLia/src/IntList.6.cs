/*
 * A growable list of ints backed by an array that starts at 16 slots and doubles when full,
 * copying the old items across.
 */
using System;

internal sealed class IntList
{
    private int[] ids;
    private int IdCount;

    public IntList()
    {
        ids = new int[16];
    }

    public int Count => IdCount;

    public int this[int index] => ids[index];

    public int Add(int id)
    {
        if (IdCount == ids.Length)
        {
            var destinationArray = new int[IdCount * 2];
            Array.Copy(ids, 0, destinationArray, 0, IdCount);
            ids = destinationArray;
        }
        ids[IdCount] = id;
        // Returns the slot index before incrementing, so the first Add returns 0.
        return IdCount++;
    }

    public int[] ToArray()
    {
        var destinationArray = new int[IdCount];
        Array.Copy(ids, 0, destinationArray, 0, IdCount);
        return destinationArray;
    }
}
