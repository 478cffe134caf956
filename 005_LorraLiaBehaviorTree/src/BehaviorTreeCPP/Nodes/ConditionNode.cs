/*
 * Abstract base for condition nodes; it adds no members to NodeBase.
 */
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes
{
    public abstract class ConditionNode : NodeBase
    {
    }
}
