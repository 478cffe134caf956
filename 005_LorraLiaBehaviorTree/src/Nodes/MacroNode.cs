using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.Nodes;

public class MacroNode<T> : NodeBase<T>, IMacroNode
    where T : BTMacroNodePropertiesBase, new()
{
    public override int MaxOutputs => 1;

    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        // Runs the macro's steps to their end and ignores their status, so the node always reports
        // Success unless a step throws or is cancelled.
        foreach (var step in ChildrenAsList.Items)
        {
            await RunToCompletion(step, cancellationToken).ConfigureAwait(false);
        }

        return NodeStatus.Success;
    }

    /// <summary>
    /// Ticks the step until it stops running, then, unless it failed, the steps chained after it
    /// (a macro node runs its own steps in its tick). Reports the status of the last step run.
    /// </summary>
    protected async Task<NodeStatus> RunToCompletion(IBTNode node, CancellationToken cancellationToken)
    {
        NodeStatus status;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            status = await node.Tick(cancellationToken).ConfigureAwait(false);
        } while (status == NodeStatus.Running);

        if (status == NodeStatus.Failure || node is IMacroNode)
        {
            return status;
        }

        foreach (var next in node.ChildrenAsList.Items)
        {
            status = await RunToCompletion(next, cancellationToken).ConfigureAwait(false);
            if (status == NodeStatus.Failure)
            {
                break;
            }
        }

        return status;
    }
}
