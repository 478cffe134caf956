/// <summary>
/// Binary tree node holding a symbol, two children and a mark flag.
/// </summary>
internal sealed class TreeNode
{
    internal bool IsMarked;
    internal ushort Symbol;
    internal TreeNode Right;
    internal TreeNode Left;
}
