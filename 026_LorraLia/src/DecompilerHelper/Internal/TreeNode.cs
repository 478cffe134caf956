/*
 * A binary tree node with Left and Right children, a leaf flag and a Code value.
 */
namespace DecompilerHelper.Internal
{
	internal sealed class TreeNode
	{
		internal bool IsLeaf;

		internal ushort Code;

		internal TreeNode Left;

		internal TreeNode Right;
	}
}
