namespace LorraLia.Loader
{
    internal sealed class Huffman
    {
        internal Node root;
        internal Node nuller;
        internal static int GetCode(int value)
        {
            // Only 74, 79, 81, 89 and 92 map to fixed negatives; every other value, including 80
            // between the switch cases, yields -1.
            int num = value;
            if (num <= 81)
            {
                if (num == 74)
                {
                    return -25;
                }
                switch (num - 79)
                {
                    case 0:
                        return -22;
                    case 2:
                        return -27;
                }
                return -1;
            }
            if (num == 89)
            {
                return -26;
            }
            if (num == 92)
            {
                return -24;
            }
            return -1;
        }
    }
}
