/// <summary>
/// A binary node with a color flag, a 16-bit depth and left and right links, plus a static lookup
/// on plain ints.
/// </summary>
internal sealed class TreeNode {
    internal bool IsRed;
    internal ushort Depth;
    internal TreeNode Left;
    internal TreeNode Right;
    public TreeNode() {
    }
    /// <summary>
    /// Eight fixed inputs map to fixed negative results; any other value, zero included, gives -1.
    /// </summary>
    internal static int Transform(int value) {
        switch (value) {
        case 63:
            return -128;
        case 72:
            return -24;
        case 76:
            return -125;
        case 80:
            return -108;
        case 82:
            return -20;
        case 83:
            return -18;
        case 84:
            return -23;
        case 85:
            return -118;
        default:
            return -1;
        }
    }
}
/// <summary>
/// Groups two node references side by side.
/// </summary>
internal sealed class NodePair {
    internal TreeNode First;
    internal TreeNode Second;
    public NodePair() {
    }
}
