/// <summary>
/// Holds two TreeNode references, First and Second, with no behavior.
/// </summary>
sealed class NodePair {
	internal TreeNode First;

	internal TreeNode Second;
}
