/*
 * Growable list of ints backed by an array that starts at 16 slots and doubles when full; ToArray
 * returns a copy cut to Count.
 */
using System;

sealed class IntList
{
    private int[] matrix = new int[16];

    public int Count { get; private set; }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public int this[int index] => matrix[index];

    public int Add(int item)
    {
        if (Count == matrix.Length)
        {
            // Doubling means a full 16-slot array becomes 32.
            int[] array = new int[Count << 1];
            Array.Copy(matrix, 0, array, 0, Count);
            matrix = array;
        }
        matrix[Count] = item;
        // Returns the index the item was stored at, then increments Count.
        return Count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[Count];
        Array.Copy(matrix, 0, array, 0, Count);
        return array;
    }
}
