/*
 * Growable int list over an array that starts at 16 slots and doubles whenever it fills; ToArray
 * copies out only the first Count values.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count => count;

    public int this[int index] => items[index];

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        // Returns the index just written, then advances count past it.
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
