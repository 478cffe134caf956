/// <summary>
/// Literal/length and distance Huffman tree roots for one block.
/// </summary>
internal sealed class TreePair
{
    internal HuffmanNode LiteralRoot;

    internal HuffmanNode DistanceRoot;
}
