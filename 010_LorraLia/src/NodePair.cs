/// <summary>
/// Holds two tree nodes together; nothing here links or checks them.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;

    public NodePair()
    {
    }
}
