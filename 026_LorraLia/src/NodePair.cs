/// <summary>
/// Holds two TreeNode references, First and Second, with no behavior of its own.
/// </summary>
internal sealed class NodePair {
    internal TreeNode First;

    internal TreeNode Second;
}
