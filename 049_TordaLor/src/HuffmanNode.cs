/// <summary>
/// A binary tree node with a leaf flag, a 16-bit symbol and left and right child links.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;

    internal ushort Symbol;

    internal HuffmanNode Left;

    internal HuffmanNode Right;
}
