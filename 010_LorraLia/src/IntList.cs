/*
 * Growable int array that only appends: Add stores each value after the last and returns the index
 * it used, and ToArray copies out just the filled part.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count
    {
        get
        {
            return this.count;
        }
    }

    [IndexerName("Item")]
    public int this[int index]
    {
        get
        {
            return this.items[index];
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
            // Capacity doubles when full, 16 to 32 to 64, and never starts at zero.
            int[] array = new int[count * 2];
            Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
