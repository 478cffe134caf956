/*
 * Growable int list whose backing array starts at 16 slots and doubles whenever an Add finds it
 * full.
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
            Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = value;
        // Returns the index just written, then advances count; e.g. the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        // Copies only the count used slots, leaving spare capacity out.
        int[] array = new int[count];
        Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
