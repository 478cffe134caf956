/*
 * Growable int list that appends values, reads them by index and copies the filled part out to a
 * new array.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class IntList
{
    private int[] _array;
    private int _size;

    public int Count => _size;

    //
    // Properties
    //
    [IndexerName("Item")]
    public int this[int index] => _array[index];

    //
    // Constructors
    //

    public IntList()
    {
        _array = new int[16];
    }

    //
    // Methods
    //

    public int Add(int value)
    {
        if (_size == _array.Length)
        {
            // Capacity doubles when full, so 16 becomes 32.
            int[] array = new int[_size * 2];
            Array.Copy(_array, 0, array, 0, _size);

            _array = array;
        }
        _array[_size] = value;

        // Returns the new value's index, then counts it.
        return _size++;
    }

    public int[] ToArray()
    {
        int[] array = new int[_size];
        Array.Copy(_array, 0, array, 0, _size);

        return array;
    }
}
