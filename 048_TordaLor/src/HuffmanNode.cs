/// <summary>
/// Decoding-tree node: inner nodes branch on one bit, leaves hold the symbol.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool isLeaf;

	internal ushort symbol;

	internal HuffmanNode left;

	internal HuffmanNode right;
}
