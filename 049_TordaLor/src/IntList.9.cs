/// <summary>
/// Grows an int array by appending. Add writes into the next free slot and returns that slot's
/// index, and ToArray copies out only the filled part.
/// </summary>
internal sealed class IntList
{
    int[] items;
    int count;

    public int Count { get { return count; } }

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
        if (count == items.Length)
        {
            // Capacity doubles when full, so 16 slots become 32.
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
