/// <summary>
/// A binary tree node with a leaf flag, a ushort symbol and two child links, plus a pair of nodes.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;
}
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
