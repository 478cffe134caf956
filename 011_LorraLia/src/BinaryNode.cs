/// <summary>
/// Tree node that holds Symbol when IsLeaf is set, otherwise branches to Left and Right.
/// </summary>
internal sealed class BinaryNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal BinaryNode Left;

	internal BinaryNode Right;
}
