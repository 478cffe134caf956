/// <summary>
/// Holds two CodeNode references, First and Second, which start null.
/// </summary>
internal sealed class NodePair {
    internal CodeNode First;
    internal CodeNode Second;
    public NodePair() {
    }
}
