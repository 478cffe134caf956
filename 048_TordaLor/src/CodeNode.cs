/// <summary>
/// A binary tree node holding a terminal flag, a symbol, and Zero and One child links; MapValue is
/// a static lookup beside it.
/// </summary>
internal sealed class CodeNode {
    internal bool IsTerminal;
    internal ushort Symbol;
    internal CodeNode Zero;
    internal CodeNode One;
    public CodeNode() {
    }
    /// <summary>
    /// Only the six listed inputs give their own results; every other value, including negatives,
    /// returns -1.
    /// </summary>
    internal static int MapValue(int value) {
        switch (value) {
        case 88:
            return -11;
        case 90:
            return -61;
        case 92:
            return -2;
        case 95:
            return -4;
        case 99:
            return -63;
        case 105:
            return -58;
        default:
            return -1;
        }
    }
}
