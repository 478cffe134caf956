internal sealed partial class NodePair
{
    /// <summary>
    /// Both nodes stay null until assigned.
    /// </summary>
    internal TreeNode First;

    internal TreeNode Second;
}
