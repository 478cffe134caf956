/// <summary>
/// Holds two HuffmanNode references, First and Second, together in one object.
/// </summary>
internal sealed class NodePair
{
	internal HuffmanNode First;

	internal HuffmanNode Second;
}
