/*
 * An append-only int list that grows its backing array on demand, reads values by index and copies
 * them out.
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

    public IntList()
    {
        this.items = new int[16];
    }

    public int Add(int value)
    {
        // When the array is full, its capacity doubles from 16 to 32, 64 and so on, keeping
        // existing values.
        if (this.count == this.items.Length)
        {
            int[] array = new int[this.count * 2];
            Array.Copy(this.items, 0, array, 0, this.count);
            this.items = array;
        }
        this.items[this.count] = value;
        // Returns the index the value was stored at, then increments the count.
        return this.count++;
    }

    public int[] ToArray()
    {
        // Copies only the first count values, so an empty list yields an empty array.
        int[] array = new int[this.count];
        Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }
}
