/// <summary>
/// Pairs two TreeNode references in mutable fields and has no other logic.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode first;
    internal TreeNode second;

    public NodePair()
    {
    }
}
