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
