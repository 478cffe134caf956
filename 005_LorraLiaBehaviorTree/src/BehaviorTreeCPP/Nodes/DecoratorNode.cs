/*
 * Abstract base for nodes that hold one get-only Child node.
 */
using LorraLia.BehaviorTree.BehaviorTreeCPP.Exceptions;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes
{
    public abstract class DecoratorNode : NodeBase
    {
        public NodeBase Child { get; }
    }
}
