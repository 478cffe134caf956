/*
 * Binary tree node with a leaf flag, a ushort value and two child links.
 */
namespace LorraLia.DefaultAuras
{
    internal sealed class TreeNode
    {
        internal bool IsLeaf;
        internal ushort Value;
        internal TreeNode Left;
        internal TreeNode Right;
    }
}
