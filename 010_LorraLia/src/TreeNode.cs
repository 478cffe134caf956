/// <summary>
/// Binary tree node holding a terminal flag, a 16-bit symbol and two children.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsTerminal;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;

    public TreeNode()
    {
    }
}
