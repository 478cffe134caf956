/// <summary>
/// Binary tree node with a flag, a 16-bit weight and two child links.
/// </summary>
internal sealed class TreeNode
{
    internal bool Flag;
    internal ushort Weight;
    internal TreeNode Left;
    internal TreeNode Right;

    public TreeNode()
    {
    }
}
