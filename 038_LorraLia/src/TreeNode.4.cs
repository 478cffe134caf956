/// <summary>
/// Binary tree node with a flag, a ushort code, and left and right children.
/// </summary>
internal sealed class TreeNode
{
	internal bool flag;

	internal ushort code;

	internal TreeNode left;

	internal TreeNode right;

	public TreeNode()
	{
	}
}
