/// <summary>
/// Growable int list backed by an array that starts at 16 slots and doubles whenever it is full.
/// Add returns the index where the value was stored, and ToArray copies out only the filled
/// portion.
/// </summary>
internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count
    {
        get
        {
            return count;
        }
    }

    public int this[int index]
    {
        get
        {
            return items[index];
        }
    }

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            var grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Post-increment returns the slot just written, so the first Add yields 0.
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
