using System;

internal sealed class HuffmanTree
{
    internal HuffmanNode Primary;

    internal HuffmanNode Secondary;

}

internal sealed class HuffmanNode
{
    internal bool IsLeaf;

    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}

internal sealed class IntList
{
    private int[] items;
    private int count;
    public IntList()
    {
        this.items = new int[16];
    }
    public int Add(int x)
    {
        // Doubles capacity when full, so the 16-slot start grows to 32, then 64.
        if (this.count == this.items.Length)
        {
            int[] newSlice = new int[this.count * 2];
            Array.Copy(this.items, 0, newSlice, 0, this.count);
            this.items = newSlice;
        }
        this.items[this.count] = x;
        // Returns the index the value was stored at; the count advances only after the write.
        return this.count++;
    }
    public int[] ToArray()
    {
        int[] trimmed = new int[this.count];
        Array.Copy(this.items, 0, trimmed, 0, this.count);
        return trimmed;
    }
    public int Count { get { return this.count; } }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public int this[int index] { get { return this.items[index]; } }
}
