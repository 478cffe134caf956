/// <summary>
/// Holds two HuffmanNode references together as First and Second.
/// </summary>
internal sealed class NodePair
{
    internal HuffmanNode First;

    internal HuffmanNode Second;
}
