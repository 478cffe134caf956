/// <summary>
/// Pairs the literal/length and distance Huffman tree roots that one block is decoded with.
/// </summary>
internal sealed class CodeTables
{
    internal HuffmanNode LiteralRoot;

    internal HuffmanNode DistanceRoot;
}
