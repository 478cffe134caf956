/// <summary>
/// Growable integer list: Add stores a value, doubles the backing array when it is full (16, 32,
/// 64), and returns the new item's index. ToArray copies only the first Count values into a new
/// exact-size array.
/// </summary>
internal sealed class IntList
{
    private int[] _length;
    private int _count;

    public int this[
        int index] => _length[index];

    public int Count => _count;

    public IntList()
    {
        _length = new int[16];
    }

    public int Add(
        int length)
    {
        if (_count == _length.Length)
        {
            var array = new int[_count * 2];
            System.Array.Copy(_length, 0, array, 0, _count);
            _length = array;
        }

        _length[_count] = length;
        return _count++;
    }

    public int[] ToArray()
    {
        var array = new int[_count];
        System.Array.Copy(_length, 0, array, 0, _count);
        return array;
    }
}
