/// <summary>
/// Node of a binary decoding tree; inner nodes branch on one bit, and leaves hold a symbol.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;

    internal ushort Symbol;

    internal HuffmanNode Zero;

    internal HuffmanNode One;
}
