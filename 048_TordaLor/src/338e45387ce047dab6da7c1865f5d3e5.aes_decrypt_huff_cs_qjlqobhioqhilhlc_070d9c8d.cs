/// <summary>
/// Collects ints in an array that starts with 16 slots and doubles when full, copying the stored
/// values across, so the seventeenth Add grows it to 32. Add returns the new value's index, and
/// ToArray copies only the first Count values.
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
            int[] array = new int[count * 2];
            System.Array.Copy(items, 0, array, 0, count);
            items = array;
        }

        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        int[] array = new int[count];
        System.Array.Copy(items, 0, array, 0, count);
        return array;
    }
}
