/// <summary>
/// Node with a flag, a 16-bit weight and two Node links, Left and Right.
/// </summary>
internal sealed class Node
{
    // Fields
    internal bool Flag;
    internal ushort Weight;
    internal Node Left;
    internal Node Right;

    // Constructors
    public Node()
    {
    }
}
