/// <summary>
/// Plain data holders for a binary tree node with a leaf flag, weight and children, and for a node
/// pair.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsLeaf;

    internal ushort Weight;

    internal TreeNode Left;

    internal TreeNode Right;

    public TreeNode()
    {
    }
}

internal sealed class NodePair
{
    internal TreeNode First;

    internal TreeNode Second;

    public NodePair()
    {
    }
}
