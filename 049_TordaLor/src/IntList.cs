/*
 * A growable list of ints backed by an array that starts with 16 slots and doubles when full;
 * ToArray returns a copy trimmed to Count.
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
        // When full, capacity doubles, so the 17th Add grows 16 slots to 32.
        if (count == items.Length)
        {
            var array = new int[count * 2];
            Array.Copy(items, 0, array, 0, count);
            items = array;
        }
        items[count] = value;
        // Returns the index the value was stored at, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        var array = new int[count];
        Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
