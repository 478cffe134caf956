/*
 * Growable int list: Add appends, doubling a backing array that starts at 16 slots when full, and
 * returns the item's index; ToArray copies out only the filled part.
 */
using System;

internal sealed class IntBuffer
{
    private int[] items;
    private int count;

    public int Count
    {
        get { return count; }
    }

    public int this[int index]
    {
        get { return items[index]; }
    }

    public IntBuffer()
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
        // The post-increment returns the slot just written, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
