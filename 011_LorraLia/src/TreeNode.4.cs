/// <summary>
/// Binary tree node with Left and Right children; HasValue flags whether Value is set.
/// </summary>
internal sealed class TreeNode
{
	internal bool HasValue;

	internal ushort Value;

	internal TreeNode Left;

	internal TreeNode Right;
}
