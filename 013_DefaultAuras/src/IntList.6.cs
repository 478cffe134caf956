/*
 * Appends ints to an array that starts with 16 slots and doubles when full, returning each item's
 * index.
 */
using System;

internal sealed class IntList
{
    public int this[int index] => items[index];
    public int Count => count;

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // Doubling keeps appends amortised constant time; 16 becomes 32.
            int[] grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        // Post-increment returns the slot's index.
        return count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }

    private int[] items;
    private int count;
}
