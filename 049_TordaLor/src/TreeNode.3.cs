/// <summary>
/// Binary tree node holding a leaf flag, ushort symbol and two children.
/// </summary>
internal sealed class TreeNode
{
	internal bool IsLeaf;
	internal ushort Symbol;
	internal TreeNode Left;
	internal TreeNode Right;
}
