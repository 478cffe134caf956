/// <summary>
/// Binary tree node with two children, a flag and a 16-bit code.
/// </summary>
internal sealed class TreeNode
{
    internal bool Flag;

    internal ushort Code;

    internal TreeNode Left;

    internal TreeNode Right;
}
