/// <summary>
/// Binary tree node with Left and Right links, a terminal flag and a 16-bit Symbol.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsTerminal;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;
}
