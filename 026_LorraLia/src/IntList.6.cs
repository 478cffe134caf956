/*
 * A growable list of ints. Add appends a value and returns its index, doubling the backing array
 * when it is full. ToArray copies out only the used part.
 */
using System;

internal sealed class IntList
{
    // Fields
    private int[] items;
    private int count;

    // Properties
    public int Count { get { return this.count; } }
    public int this[int index] { get { return this.items[index]; } }

    // Constructors
    public IntList()
    {
        this.items = new int[16];
    }

    // Methods
    public int Add(int value)
    {
        if (this.count == this.items.Length)
        {
            // The array starts with 16 slots, so count is at least 16 here and doubling never
            // yields a zero-length array; with 16 items the array grows to 32.
            int[] newItems = new int[this.count * 2];
            System.Array.Copy(this.items, 0, newItems, 0, this.count);
            this.items = newItems;
        }

        this.items[this.count] = value;
        return this.count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[this.count];
        System.Array.Copy(this.items, 0, result, 0, this.count);
        return result;
    }
}
