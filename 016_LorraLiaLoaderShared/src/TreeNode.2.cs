/// <summary>
/// Binary tree node with left and right links, a terminal flag and a ushort code.
/// </summary>
internal sealed class TreeNode
{
    internal bool isTerminal;
    internal ushort code;
    internal TreeNode left;
    internal TreeNode right;

    public TreeNode()
    {
    }
}
