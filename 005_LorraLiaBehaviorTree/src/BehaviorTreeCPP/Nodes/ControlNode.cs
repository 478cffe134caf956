/*
 * Abstract base that FallbackNode derives from; it adds no members to NodeBase.
 */
using System.Collections.Immutable;
using TordaLor.Exceptions;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes
{
    public abstract class ControlNode  : NodeBase
    {
    }
}
