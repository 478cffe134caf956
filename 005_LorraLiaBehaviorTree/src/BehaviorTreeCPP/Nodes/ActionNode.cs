/*
 * Abstract base for action nodes; it adds no members to NodeBase.
 */
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes
{
    public abstract class ActionNode : NodeBase
    {
    }
}
