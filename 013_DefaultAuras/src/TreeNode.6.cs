/// <summary>
/// Mutable binary node with a flag, 16-bit code and two children; NodePair holds two nodes.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsSet;
    internal ushort Code;
    internal TreeNode Left;
    internal TreeNode Right;
}

internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
