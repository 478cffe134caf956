/// <summary>
/// Pairs two Huffman tree node references as First and Second.
/// </summary>
internal sealed class NodePair
{
    internal HuffmanNode First;

    internal HuffmanNode Second;
}
