/*
 * Growable list of ints that starts with room for 16 and doubles its array whenever it is full.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public IntList()
    {
        items = new int[16];
    }

    public int Count => count;

    public int this[int index] => items[index];

    public int Add(int value)
    {
        if (count == items.Length)
        {
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        // Returns the slot used before incrementing, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
