/// <summary>
/// Holds two node references named Zero and One, plus a static lookup, TransformAlt, that does not
/// use those fields.
/// </summary>
internal sealed class NodePair {
    internal HuffmanNode Zero;
    internal HuffmanNode One;

    public NodePair() {}

    /// <summary>
    /// Nine listed inputs give fixed negative values; every other input gives -1.
    /// </summary>
    internal static int TransformAlt(int value) {
        switch (value) {
            case 62: return -7;
            case 63: return -125;
            case 64: return -3;
            case 66: return -10;
            case 70: return -126;
            case 73: return -119;
            case 74: return -114;
            case 84: return -16;
            case 86: return -13;
            default: return -1;
        }
    }
}
