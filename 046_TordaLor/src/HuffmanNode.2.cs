internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Zero;
    internal HuffmanNode One;

    internal static int Lookup(int code)
    {
        switch (code)
        {
            case 75:
                return -18;
            case 76:
                return -24;
            case 78:
                return -7;
            case 79:
                return -19;
            case 80:
                return -29;
            case 81:
                return -53;
            case 83:
                return -17;
            case 84:
                return -21;
            case 86:
                return -23;
            case 87:
                return -25;
            case 96:
                return -55;
            default:
                return -1;
        }
    }
}
