/// <summary>
/// Groups two tree nodes as a first and a second member, with no behaviour of its own.
/// </summary>
internal sealed class NodePair
    {
        internal CodeNode First;
        internal CodeNode Second;
    }
