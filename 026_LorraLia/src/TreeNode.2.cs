/// <summary>
/// A bare tree node with Left and Right links, a ushort Depth and a Marked flag.
/// </summary>
internal sealed class TreeNode {
    internal bool Marked;

    internal ushort Depth;

    internal TreeNode Left;

    internal TreeNode Right;
}
