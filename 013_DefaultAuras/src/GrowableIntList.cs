/*
 * Append-only list of ints on an array that starts with 16 slots and doubles when full. Add
 * returns each value's index, and ToArray copies only the filled part.
 */
using System;

internal sealed class GrowableIntList
{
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
        if (this.count == this.items.Length)
        {
            // Doubling keeps appends cheap on average: for example, the 17th Add copies 16 items
            // into a 32-slot array.
            int[] a = new int[this.count * 2];
            Array.Copy(this.items, 0, a, 0, this.count);
            this.items = a;
        }
        this.items[this.count] = value;
        return this.count++;
    }

    public int[] ToArray()
    {
        int[] a = new int[this.count];
        Array.Copy(this.items, 0, a, 0, this.count);
        return a;
    }

    private int[] items;

    private int count;
}
