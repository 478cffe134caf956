/// <summary>
/// Holds two child node references, Left and Right, and nothing else.
/// </summary>
internal sealed class HuffmanBranch
{
    internal HuffmanNode Left;

    internal HuffmanNode Right;
}
