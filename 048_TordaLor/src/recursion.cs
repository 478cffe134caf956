/// <summary>
/// Tree node with a leaf flag, a ushort symbol and two child links.
/// </summary>
sealed class HuffmanNode
{
	internal bool IsLeaf;
	internal ushort Symbol;
	internal HuffmanNode Left, Right;
}

sealed class NodePair
{
	internal HuffmanNode Left;
	internal HuffmanNode Right;
}
