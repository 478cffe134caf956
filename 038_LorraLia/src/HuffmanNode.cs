/// <summary>
/// Binary tree node with a leaf flag, a 16-bit Symbol and Left and Right children.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Left;

	internal HuffmanNode Right;
}
