/*
 * Ticks child nodes one after another until one fails or reports Running, then hands back that
 * child and its status. Children that succeed are passed over, and their results are not kept. The
 * node is registered under the name "Sequence", and its properties record adds only a version
 * number.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow
{
    [AuraEntity(Name = "Sequence", Category = "Behavior Tree")]
    public class SequenceNode : ControlFlowNode<SequenceNodeProperties>
    {
        protected override async Task<(IBTNode, NodeStatus)> TickChildrenInternal(
            ArraySegment<IBTNode> children,
            CancellationToken cancellationToken)
        {
            IBTNode? runningNode = null;
            var runningStatus = NodeStatus.Idle;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                var status = await child.Tick(cancellationToken);
                // A failed child or a cancelled token ends the loop at once and returns that child
                // with its own status.
                if (status == NodeStatus.Failure || cancellationToken.IsCancellationRequested)
                {
                    return (child, status);
                }

                if (status == NodeStatus.Running)
                {
                    runningNode = child;
                    runningStatus = status;
                    // Leaving the loop here means later children are not ticked on this pass. For
                    // children Success, Running, Failure, the result is the second child with
                    // Running.
                    break;
                }
            }

            // When every child succeeds, or there are no children, the result is (null, Idle).
            return (runningNode, runningStatus);
        }
    }

    public sealed record SequenceNodeProperties : BTControlFlowNodePropertiesBase
    {
        public sealed override int Version { get; set; }
    }
}
