namespace LorraLia.Loader
{
    /// <summary>
    /// Tree node holding a flag, a 16-bit key and two child links.
    /// </summary>
    internal sealed class Node
    {
        internal bool color;
        internal ushort key;
        internal Node left;
        internal Node right;
    }
}
