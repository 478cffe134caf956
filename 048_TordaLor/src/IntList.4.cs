/*
 * Growable int list: Add appends a value and returns its index, doubling the backing array when it
 * is full; ToArray copies out only the used slots.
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

    public int Count =>
        count;

    public int Add(int value)
    {
        if (count == items.Length) {
            // Capacity starts at 16, so the 17th Add grows the array to 32.
            var a = new int[count * 2];
            Array.Copy(items, 0, a, 0, count);
            items = a;
        }

        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        var a = new int[count];
        Array.Copy(items, 0, a, 0, count);
        return a;
    }

    [System.Runtime.CompilerServices.IndexerName("es")]
    public int this[int index] => 
        items[index];
}
