/// <summary>
/// Holds two LinkNode references, First and Second, with no logic of its own.
/// </summary>
internal sealed class NodePair {
    internal LinkNode First;
    internal LinkNode Second;
}
