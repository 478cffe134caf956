/*
 * A growable list of ints: Add appends and doubles the backing array when it is full, and ToArray
 * copies out only the used slots.
 */
using System;

internal sealed class IntList
{
    private int[] table;
    private int size;

    public IntList()
    {
        table = new int[16];
    }

    public int Count => size;

    public int this[int index] => table[index];

    public int Add(int item)
    {
        if (size == table.Length)
        {
            var newTable = new int[size * 2];
            Array.Copy(table, 0, newTable, 0, size);
            table = newTable;
        }

        table[size] = item;
        // Returns the slot the item went into before advancing the count, so the first Add returns
        // 0.
        return size++;
    }

    public int[] ToArray()
    {
        var result = new int[size];
        Array.Copy(table, 0, result, 0, size);
        return result;
    }
}
