/// <summary>
/// Maps thirteen listed codes, from 31 to 52, to fixed negative values through a switch; for
/// example 38 gives -58.
/// </summary>
internal sealed class ConstantMapper {
    internal static int MapCode(int code) {
        switch (code) {
        case 32:
            return -2;
        case 38:
            return -58;
        case 36:
            return -52;
        case 42:
            return -47;
        case 31:
            return -59;
        case 39:
            return -1;
        case 35:
            return -8;
        case 41:
            return -63;
        case 52:
            return -7;
        case 49:
            return -14;
        case 46:
            return -26;
        case 45:
            return -28;
        case 48:
            return -29;
        // Unlisted codes fall back to -1, which code 39 also returns.
        default:
            return -1;
        }
    }
}
