/// <summary>
/// Holds two tree nodes side by side, with no behavior of its own.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;

    internal TreeNode Second;
}
