/// <summary>
/// Holds two tree node references together as one value.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
