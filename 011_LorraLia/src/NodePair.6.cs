/// <summary>
/// Holds a pair of TreeNode references and has no behavior of its own.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;

    public NodePair()
    {
    }
}
