/// <summary>
/// Stores integers in an array-backed list that doubles its capacity when full, and defines two
/// field-only node classes.
/// </summary>
internal sealed class IntList
{
    private int[] items;
    private int count;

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
        if (count == items.Length)
        {
            // Doubling from the initial 16 slots gives 32, then 64, so repeated appends stay
            // amortized constant time.
            var grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Returns the slot the value went into, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        // Copies only the used slots, so later Adds don't change the returned array.
        var result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class LinkNode
{
    internal bool Flag;
    internal ushort Level;
    internal LinkNode Left;
    internal LinkNode Right;

    public LinkNode()
    {
    }
}

internal sealed class NodePair
{
    internal LinkNode First;
    internal LinkNode Second;

    public NodePair()
    {
    }
}
