/// <summary>
/// Binary tree node with Left and Right children, a flag and a rank.
/// </summary>
internal sealed class TreeNode
{
    internal bool Flag;
    internal ushort Rank;

    internal TreeNode Left;
    internal TreeNode Right;
}
