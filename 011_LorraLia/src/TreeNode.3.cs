/// <summary>
/// Tree node holding an IsRed flag, a Height and two child links.
/// </summary>
internal sealed class TreeNode
{
	internal bool IsRed;

	internal ushort Height;

	internal TreeNode Left;

	internal TreeNode Right;
}
