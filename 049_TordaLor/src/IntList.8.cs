/// <summary>
/// Append-only list of ints on an array that starts at 16 slots and doubles in size whenever it
/// fills.
/// </summary>
internal sealed class IntList
{
    private int[] items;
    private int count;

    public int Count
    {
        get
        {
            return this.count;
        }
    }

    [System.Runtime.CompilerServices.IndexerName("it")]
    public int this[int index]
    {
        get
        {
            return this.items[index];
        }
    }

    public IntList()
    {
        this.items = new int[16];
    }

    public int Add(int value)
    {
        if (this.count == this.items.Length)
        {
            // Doubling: the 17th Add copies the 16 stored items into a new 32-slot array.
            int[] array = new int[this.count * 2];
            System.Array.Copy(this.items, 0, array, 0, this.count);
            this.items = array;
        }
        this.items[this.count] = value;
        // Returns the index the value was stored at, then bumps count; the first Add returns 0.
        return this.count++;
    }

    public int[] ToArray()
    {
        // Copy trimmed to count, so unused spare slots are left out.
        int[] array = new int[this.count];
        System.Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }
}
