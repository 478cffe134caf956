/*
 * Stores ints in append order in a backing array that starts at 16 slots and doubles when full;
 * Add returns each value's index, and ToArray copies out only the filled slots.
 */
using System;

internal sealed class GrowableIntList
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

    public int this[int index]
    {
        get
        {
            return this.items[index];
        }
    }

    public GrowableIntList()
    {
        this.items = new int[16];
    }

    public int Add(int value)
    {
        bool flag = this.count == this.items.Length;
        if (flag)
        {
            // The 17th Add grows the array from 16 slots to 32.
            int[] array = new int[this.count * 2];
            Array.Copy(this.items, 0, array, 0, this.count);
            this.items = array;
        }
        this.items[this.count] = value;
        return this.count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[this.count];
        Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }
}
