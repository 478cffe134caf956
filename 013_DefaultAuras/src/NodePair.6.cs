/// <summary>
/// Mutable holder for two HuffmanNode references, First and Second, with no behaviour.
/// </summary>
internal sealed class NodePair
{
    internal HuffmanNode First;

    internal HuffmanNode Second;
}
