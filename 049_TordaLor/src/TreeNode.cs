/// <summary>
/// Binary tree node with Left and Right children, a ushort Symbol and an IsTerminal flag.
/// </summary>
internal sealed class TreeNode {
    internal bool IsTerminal;

    internal ushort Symbol;

    internal TreeNode Left;

    internal TreeNode Right;
}
