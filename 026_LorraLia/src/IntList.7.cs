/*
 * Growable list of ints kept in an array that starts with 16 slots and doubles when full. Values
 * can only be appended and read back by index.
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

    [System.Runtime.CompilerServices.IndexerName("Item")]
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
            int[] array = new int[count * 2];
            System.Array.Copy(items, 0, array, 0, count);
            items = array;
        }

        items[count] = value;
        // Returns the index just written, then advances count; for example, the first Add returns
        // 0.
        return count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        System.Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
