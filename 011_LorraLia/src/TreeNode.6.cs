/// <summary>
/// Node with Left and Right links, a marked flag and a ushort rank.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsMarked;
    internal ushort Rank;
    internal TreeNode Left;
    internal TreeNode Right;
}
