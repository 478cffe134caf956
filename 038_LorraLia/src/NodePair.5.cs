/// <summary>
/// Holds two TreeNode references, first and second, with no behaviour of its own.
/// </summary>
internal sealed class NodePair
{
	internal TreeNode first;

	internal TreeNode second;

	public NodePair()
	{
	}
}
