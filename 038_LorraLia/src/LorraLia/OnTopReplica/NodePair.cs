/*
 * Holds two TreeNode references together in one object. It has no behavior.
 */
using log4net;
using TordaLor.Native;

namespace LorraLia.OnTopReplica
{
    internal sealed class NodePair
    {
        internal TreeNode First;
        internal TreeNode Second;
    }
}
