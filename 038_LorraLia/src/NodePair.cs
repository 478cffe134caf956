/// <summary>
/// Groups two tree nodes as a First and Second pair.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;

    internal TreeNode Second;
}
