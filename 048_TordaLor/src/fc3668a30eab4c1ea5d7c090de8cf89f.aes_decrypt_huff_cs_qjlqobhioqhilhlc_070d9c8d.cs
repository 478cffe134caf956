/// <summary>
/// Holds a flag, a 16-bit weight and links to a left and right child node.
/// </summary>
internal sealed class BinaryNode
{
    internal bool Flag;

    internal ushort Weight;

    internal BinaryNode Left;

    internal BinaryNode Right;
}
