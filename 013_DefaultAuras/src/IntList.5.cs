/*
 * Stores ints in an array that starts with 16 slots and doubles when full, so the 17th Add grows
 * it to 32; ToArray copies only the filled slots.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count => count;

    public int this[int index] => items[index];

    public IntList() => items = new int[16];

    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] numArray = new int[count * 2];
            Array.Copy(items, 0, numArray, 0, count);
            items = numArray;
        }
        items[count] = value;
        // Returns the index just written, then advances count.
        return count++;
    }

    public int[] ToArray()
    {
        int[] numArray = new int[count];
        Array.Copy(items, 0, numArray, 0, count);
        return numArray;
    }
}
