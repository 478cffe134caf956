/// <summary>
/// Binary tree node with Left and Right children, an IsLeaf flag and a ushort Symbol.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsLeaf = default(bool);

    internal ushort Symbol;

    internal TreeNode Left;

    internal TreeNode Right;
}
