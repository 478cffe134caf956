/// <summary>
/// Binary tree node with a flag, a 16-bit code and two child links.
/// </summary>
internal sealed class TreeNode
{
	internal bool IsFlagged;

	internal ushort Code;

	internal TreeNode Left;

	internal TreeNode Right;
}
