/// <summary>
/// Array-backed growable list of ints: Add appends and returns the new item's index, the indexer
/// reads by position, and ToArray copies out only the used part.
/// </summary>
internal sealed class IntList
{
    private int[] items; // array holding a list of integers
    private int count; // size of the list

    public int Count
    {
        get { return count; }
    }

    public int this[int index]
    {
        get { return items[index]; }
    }

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        // A full array doubles in size, so 16 stored items grow it to 32 slots.
        if (count == items.Length)
        {
            // grow list
            int[] grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
