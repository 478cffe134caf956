/// <summary>
/// Binary tree node with two child links, a depth and a mark flag.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsMarked;
    internal ushort Depth;
    internal TreeNode Left;
    internal TreeNode Right;
}
