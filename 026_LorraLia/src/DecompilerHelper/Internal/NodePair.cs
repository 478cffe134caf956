/*
 * Groups two TreeNode references, kept in fields named Zero and One.
 */
namespace DecompilerHelper.Internal;

internal sealed class NodePair
{
	internal TreeNode Zero;

	internal TreeNode One;
}
