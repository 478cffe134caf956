/// <summary>
/// Holds two Node references, First and Second, both null until assigned.
/// </summary>
internal sealed class NodePair
{
    // Fields
    internal Node First;
    internal Node Second;

    // Constructors
    public NodePair()
    {
    }
}
