/// <summary>
/// Groups two tree nodes, First and Second, into one object.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
