/// <summary>
/// Binary tree node holding a flag, a 16-bit weight and two child links.
/// </summary>
internal sealed class Node
{
    internal bool Flag;

    internal ushort Weight;

    internal Node Left;

    internal Node Right;
}
