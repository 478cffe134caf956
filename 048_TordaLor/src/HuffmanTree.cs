/*
 * Holds a growable integer buffer that doubles its backing array when full, and plain binary-tree
 * node and node-pair holders whose nodes carry a 16-bit symbol.
 */
using System;

// Growable list of integers
internal sealed class IntList
{
    /// <summary>
    /// Only the first NumUniqueField slots hold added values; the rest is spare capacity.
    /// </summary>
    private int[] SymbolsField;
    private int NumUniqueField;

    public int Count { get { return this.NumUniqueField; } }
    public int this[int index] { get { return this.SymbolsField[index]; } }

    public IntList()
    {
        this.SymbolsField = new int[16];
    }

    public int Add(int symbol)
    {
        if (this.NumUniqueField == this.SymbolsField.Length)
        {
            // Capacity doubles from the initial 16, so the 17th Add grows the array to 32 and
            // copies the first 16 values.
            int[] numArray = new int[this.NumUniqueField * 2];
            System.Array.Copy(this.SymbolsField, 0, numArray, 0, this.NumUniqueField);
            this.SymbolsField = numArray;
        }

        this.SymbolsField[this.NumUniqueField] = symbol;
        // Returns the slot just written, then increments the count, so the first Add returns 0.
        return this.NumUniqueField++;
    }

    public int[] ToArray()
    {
        // Copies only the filled prefix, so the result has exactly Count elements.
        int[] numArray = new int[this.NumUniqueField];
        System.Array.Copy(this.SymbolsField, 0, numArray, 0, this.NumUniqueField);
        return numArray;
    }
}

// Represents a node in a Huffman tree
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;

    public HuffmanNode() { }
}

// Pair of Huffman tree nodes
internal sealed class NodePair
{
    internal HuffmanNode First;
    internal HuffmanNode Second;

    public NodePair() { }
}
