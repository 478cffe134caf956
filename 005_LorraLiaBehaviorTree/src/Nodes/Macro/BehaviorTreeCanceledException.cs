/*
 * An exception for a canceled behavior tree run that carries a NodeStatus describing the
 * cancellation.
 */
using JetBrains.Annotations;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Nodes.Macro;

public class BehaviorTreeCanceledException : BehaviorTreeException
{
    public NodeStatus CancellationStatus { get; set; }
}
