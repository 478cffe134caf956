internal sealed partial class NodePair
{
	/// <summary>
	/// Both links start null until assigned.
	/// </summary>
	internal TreeNode First;

	internal TreeNode Second;
}
