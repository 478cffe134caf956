/// <summary>
/// Keeps ints in an array that doubles when full, and defines binary tree nodes with a leaf flag, a
/// 16-bit symbol and two children, plus NodePair holding two nodes. IntList.Add returns each
/// value's position, and ToArray copies out only the filled part.
/// </summary>
internal sealed class IntList
{
    private int[] items;

    private int count;

    public int Count => this.count;

    [System.Runtime.CompilerServices.IndexerName("Items")]
    public int this[int index] => this.items[index];

    public IntList()
    {
        this.items = new int[16];
    }

    public int Add(int value)
    {
        if (this.count == this.items.Length)
        {
            // Capacity starts at 16, so count is never zero here and grows 16, 32, 64.
            var destinationArray = new int[this.count * 2];
            System.Array.Copy(this.items, 0, destinationArray, 0, this.count);
            this.items = destinationArray;
        }
        this.items[this.count] = value;
        // Returns the slot just written before incrementing, so the first Add returns 0.
        return this.count++;
    }

    public int[] ToArray()
    {
        var array = new int[this.count];
        System.Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }
}

internal sealed class TreeNode
{
    internal bool IsLeaf;

    internal ushort Symbol;

    internal TreeNode Left;

    internal TreeNode Right;
}

internal sealed class NodePair
{
    internal TreeNode Left;

    internal TreeNode Right;

    public NodePair()
    {
    }
}
