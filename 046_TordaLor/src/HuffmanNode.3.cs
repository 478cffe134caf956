/// <summary>
/// Binary decoding tree node; only leaves carry a symbol in Value.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;

    internal ushort Value;

    internal HuffmanNode Left;

    internal HuffmanNode Right;
}
