/// <summary>
/// Holds two tree nodes together, as First and Second.
/// </summary>
internal sealed class NodePair
{
	internal TreeNode First;

	internal TreeNode Second;
}
