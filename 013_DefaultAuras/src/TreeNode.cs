/// <summary>
/// Binary tree node with a leaf flag, a ushort symbol and left and right children.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left, Right;

    public TreeNode() { }
}
