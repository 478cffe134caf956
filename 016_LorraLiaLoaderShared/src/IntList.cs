/*
 * Growable int list over an array of 16 initial slots; Add appends and returns the item's index,
 * ToArray copies only the used part.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count => this.count;

    public int this[int index] => this.items[index];

    public IntList() => this.items = new int[16];

    public int Add(int value)
    {
        if (this.count == this.items.Length)
        {
            // When full, capacity doubles, e.g. 16 to 32.
            int[] indexArray = new int[this.count * 2];
            Array.Copy(this.items, 0, indexArray, 0, this.count);
            this.items = indexArray;
        }
        this.items[this.count] = value;
        return this.count++;
    }

    public int[] ToArray()
    {
        int[] index = new int[this.count];
        Array.Copy(this.items, 0, index, 0, this.count);
        return index;
    }
}
