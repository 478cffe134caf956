/*
 * Holds two TreeNode references, Head and Tail, and has no behavior.
 */
#pragma warning disable CS1591
internal sealed class NodeRange
#pragma warning restore CS1591
{
    internal TreeNode Head;

    internal TreeNode Tail;
}
