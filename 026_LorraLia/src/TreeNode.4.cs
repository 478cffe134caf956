/*
 * Node with Left and Right links, a marked flag and a ushort level.
 */
#pragma warning disable CS1591
internal sealed class TreeNode
#pragma warning restore CS1591
{
    internal bool IsMarked;
    internal ushort Level;
    internal TreeNode Left;
    internal TreeNode Right;
}
