/// <summary>
/// Holds two tree nodes together in its First and Second fields.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;

    public NodePair()
    {
    }
}
