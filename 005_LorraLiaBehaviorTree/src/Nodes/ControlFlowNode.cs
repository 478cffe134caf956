using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// Ticks its children in turn, in their shown and saved order (ChildrenAsList), then steps down into the children
/// of the node the tick reports back, until a child stays Running or Idle or nothing is left to step into; the walk
/// ends with the status of its last pass (Idle when there were no children).
/// </summary>
public abstract class ControlFlowNode<T> : NodeBase<T>, IControlFlowNode where T : BTControlFlowNodePropertiesBase, new()
{
    public override int MaxOutputs => 1;

    protected sealed override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var node = default(IBTNode);
        var status = NodeStatus.Idle;
        var children = ChildrenAsList.Items.ToArray();

        while (children.Length > 0)
        {
            // Stops as soon as the root leaves Running, passing the root's status up, or Idle if it
            // has none.
            if (Root.Status != NodeStatus.Running)
            {
                return Root.Status ?? NodeStatus.Idle;
            }

            // The node stays frozen only for one pass through the loop, so it thaws between
            // passes.
            using var _ = Freeze("Ticking children");
            (node, status) = await TickChildrenInternal(children, cancellationToken);

            // Running or Idle ends the tick here; any other status moves the walk one level down.
            if (status is NodeStatus.Running or NodeStatus.Idle)
            {
                return status;
            }

            // A node with no children, or no node at all, leaves the array empty and the loop
            // ends with the status of this pass.
            children = node is { ChildrenAsList.Count: > 0 } ? node.ChildrenAsList.Items.ToArray() : new IBTNode[] { };
        }

        return status;
    }

    protected abstract Task<(IBTNode node, NodeStatus status)> TickChildrenInternal(ArraySegment<IBTNode> children, CancellationToken cancellationToken);

    /// <summary>
    /// Child statuses are reset before this node's own status.
    /// </summary>
    public override void Reset()
    {
        foreach (var node in Children.Items)
        {
            node.ResetStatus();
        }

        base.Reset();
    }
}
