/*
 * Provides small building blocks. IntList is a growable list of ints whose backing array doubles
 * when full. Node is a binary-tree node with a leaf flag, a ushort symbol and left and right
 * children, and NodePair holds two node references.
 */
using System;
using SharpCompress.Archives.Tar;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Readers;
using SharpCompress.Compressors;
using System.Runtime.Versioning;
using System.Reactive.Linq;

#pragma warning disable SYSLIB0011 // Тип или член устарел
#pragma warning disable SYSLIB0044 // Type or member is obsolete
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS1926
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS0103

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
        // Starting at 16 slots means the array is never empty, so doubling in Add always grows it.
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            // When full, the items are copied into an array twice the size; for example, adding
            // the 17th item grows 16 slots to 32.
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Returns the slot just filled before counting it, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray()
    {
        // Only the first count slots are copied, so spare capacity is left out.
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

internal sealed class Node
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal Node Left;
    internal Node Right;

    public Node()
    {
    }
}

internal sealed class NodePair
{
    internal Node First;
    internal Node Second;

    public NodePair()
    {
    }
}
