/*
 * Growable int list backed by an array that starts with 16 slots and doubles when full. ToArray
 * returns a copy trimmed to the used count.
 */
using System;

internal sealed class IntList
{
    private int[] items;

    private int count;

    public int Count => this.count;

    public int this[int index] => this.items[index];

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int item)
    {
        if (this.count == this.items.Length)
        {
            // Capacity doubles once the array is full, for example 16 to 32 on the seventeenth
            // Add.
            int[] destinationArray = new int[this.count * 2];
            Array.Copy(this.items, 0, destinationArray, 0, this.count);
            this.items = destinationArray;
        }
        this.items[this.count] = item;
        // Returns the slot index just written, then advances count, so the first Add returns 0.
        return this.count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[this.count];
        Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }
}
