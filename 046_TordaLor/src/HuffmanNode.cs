/// <summary>
/// Decoding-tree node: a 0 bit goes left and a 1 bit goes right, until a leaf's symbol.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool isLeaf;
    internal ushort symbol;
    internal HuffmanNode left;
    internal HuffmanNode right;
}
