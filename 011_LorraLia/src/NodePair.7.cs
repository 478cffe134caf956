/// <summary>
/// Holds two TreeNode references as plain fields, with no behavior.
/// </summary>
internal sealed class NodePair
{
    internal TreeNode First;
    internal TreeNode Second;
}
