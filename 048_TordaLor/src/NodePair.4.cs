/// <summary>
/// Bundles two tree node references, First and Second, with no behavior.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
