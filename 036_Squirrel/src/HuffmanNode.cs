/// <summary>
/// A tree node holding a leaf flag, a ushort symbol and two child references.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;

    internal ushort Symbol;

    internal HuffmanNode Left;

    internal HuffmanNode Right;
}
