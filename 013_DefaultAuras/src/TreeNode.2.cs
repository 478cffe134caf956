/// <summary>
/// Node with Left and Right links, a visited flag and depth, all unset initially.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsVisited;
    internal ushort Depth;
    internal TreeNode Left;
    internal TreeNode Right;

    public TreeNode()
    {
    }
}
