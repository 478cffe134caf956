/*
 * Growable int list: Add appends to an array that doubles when full, and ToArray copies out
 * exactly Count items.
 */
namespace LorraLia.Roslyn
{
}

internal sealed class IntList
{
    private int[] _items;
    private int _size;

    public int Count => _size;

    [System.Runtime.CompilerServices.IndexerName("au")]
    public int this[int index] => _items[index];

    public IntList()
    {
        _items = new int[16];
    }

    public int Add(int value)
    {
        if (_size == _items.Length)
        {
            // At 16 stored items, the 17th Add moves them into 32 slots.
            var array = new int[_size * 2];
            System.Array.Copy(_items, 0, array, 0, _size);
            _items = array;
        }
        _items[_size] = value;
        // Returns the slot just filled.
        return _size++;
    }

    public int[] ToArray()
    {
        var array = new int[_size];
        System.Array.Copy(_items, 0, array, 0, _size);
        return array;
    }
}
