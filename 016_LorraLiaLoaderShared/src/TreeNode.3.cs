/// <summary>
/// Internal class used to implement a binary tree node.
/// </summary>
internal sealed class TreeNode
{	
	/// <summary>
	/// Marker flag of the node.
	/// </summary>
	internal bool Marked;
	
	/// <summary>
	/// Value held by the node.
	/// </summary>
	internal ushort Value;
	
	/// <summary>
	/// Left branch in the tree.
	/// </summary>
	internal TreeNode Left;
	
	/// <summary>
	/// Right branch in the tree.
	/// </summary>
	internal TreeNode Right;
}

/// <summary>
/// Internal class holding a pair of tree nodes.
/// </summary>
internal sealed class NodePair
{
	/// <summary>
	/// First node of the pair.
	/// </summary>
	internal TreeNode First;

	/// <summary>
	/// Second node of the pair.
	/// </summary>
	internal TreeNode Second;
}
