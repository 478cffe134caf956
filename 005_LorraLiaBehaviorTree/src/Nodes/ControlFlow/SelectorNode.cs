using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "Selector", Category = "Behavior Tree")]
public class SelectorNode : ControlFlowNode<SelectorNodeProperties>
{
    /// <summary>
    /// Ticks children in order and stops at the first child that succeeds or is still running;
    /// when every child fails, or there are none, the result is a null node with Idle status.
    /// </summary>
    protected override async Task<(IBTNode node, NodeStatus status)> TickChildrenInternal(
        ArraySegment<IBTNode> children,
        CancellationToken cancellationToken)
    {
        for (var i = 0; i < children.Count; i++)
        {
            var child = children[i];
            var status = await child.Tick(cancellationToken);
            if (status is NodeStatus.Success or NodeStatus.Running || cancellationToken.IsCancellationRequested)
            {
                return (child, status);
            }
        }

        return (null, NodeStatus.Idle);
    }
}
