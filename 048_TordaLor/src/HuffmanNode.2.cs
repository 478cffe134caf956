/// <summary>
/// A binary tree node: a leaf carries a Symbol, an inner node links its Left and Right children,
/// and Transform is a separate static lookup.
/// </summary>
internal sealed class HuffmanNode {
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;

    public HuffmanNode() {}

    /// <summary>
    /// Six listed inputs map to fixed negative values; any other input returns -1.
    /// </summary>
    internal static int Transform(int value) {
        switch (value) {
            case 109: return -32;
            case 110: return -23;
            case 111: return -17;
            case 116: return -28;
            case 117: return -24;
            case 120: return -21;
            default: return -1;
        }
    }
}
