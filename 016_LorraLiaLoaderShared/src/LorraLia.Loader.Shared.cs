/// <summary>
/// Each node holds a flag, a 16-bit symbol and two node links; NodePair holds two nodes.
/// </summary>
internal sealed class TrieNode
{
    internal bool IsTerminal;
    internal ushort symbol;
    internal TrieNode Child;
    internal TrieNode Sibling;
}

internal sealed partial class NodePair
{
    internal TrieNode Left;
    internal TrieNode Right;
}
