/*
 * Appends ints to an array that starts with 16 slots and doubles whenever it fills, and copies out
 * only the filled part on request.
 */
using System;

internal sealed class IntList
{
    private int[] _items;
    private int _count;

    public int Count { get { return _count; } }

    public int this[int index]
    {
        get
        {
            return _items[index];
        }
    }

    public IntList()
    {
        _items = new int[16];
    }

    public int Add(int item)
    {
        if (_count == _items.Length)
        {
            int[] tmpArray = new int[_count * 2];
            Array.Copy(_items, 0, tmpArray, 0, _count);
            _items = tmpArray;
        }

        _items[_count] = item;
        // Returns the slot just written (0 for the first item), then advances the count.
        return _count++;
    }

    public int[] ToArray()
    {
        int[] tmpArray = new int[_count];
        Array.Copy(_items, 0, tmpArray, 0, _count);
        return tmpArray;
    }
}
