/// <summary>
/// Node holding an active flag, a ushort height, and left and right links.
/// </summary>
internal sealed class LinkNode {
    internal bool IsActive;
    internal ushort Height;
    internal LinkNode Left;
    internal LinkNode Right;
}
