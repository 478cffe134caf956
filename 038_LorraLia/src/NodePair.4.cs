/// <summary>
/// Holds two tree nodes together, with no methods of its own.
/// </summary>
internal sealed class NodePair
{
	internal TreeNode First;

	internal TreeNode Second;
}
