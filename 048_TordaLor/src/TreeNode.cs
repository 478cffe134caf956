/// <summary>
/// Binary tree node with a mark flag, a 16-bit code and two child links.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsMarked;

    internal ushort Code;

    internal TreeNode Left;

    internal TreeNode Right;
}
