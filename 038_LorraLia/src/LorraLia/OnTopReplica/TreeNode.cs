/*
 * Binary tree node. A leaf carries a 16-bit Symbol, and Left and Right link to child nodes.
 */
using System.Runtime.CompilerServices;
using log4net;
using TordaLor.Native;

namespace LorraLia.OnTopReplica
{
    internal sealed class TreeNode
    {
        internal bool IsLeaf;
        internal ushort Symbol;
        internal TreeNode Left;
        internal TreeNode Right;
    }
}
