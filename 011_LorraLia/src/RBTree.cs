/// <summary>
/// Binary tree node with a leaf flag and ushort symbol, plus a class holding two nodes.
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
