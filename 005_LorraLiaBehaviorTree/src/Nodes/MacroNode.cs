using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Model.Actions;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.Nodes;

public class MacroNode<T> : NodeBase<T>, IMacroNode
    where T : BTMacroNodePropertiesBase, new()
{
    public override int MaxOutputs => 1;

    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        // Runs the action to its end and ignores its status, so the node always reports Success
        // unless the action throws or is cancelled.
        await RunToCompletion(this, cancellationToken).ConfigureAwait(false);
        return NodeStatus.Success;
    }

    protected Task<NodeStatus> RunToCompletion(IBTNode node, CancellationToken cancellationToken)
    {
        // Each call builds a new action from a clone of the properties, so the action's run cannot
        // change the node's stored properties.
        return NodeFactory.CreateAction(node.NodeProperties.CloneTyped()).Tick(cancellationToken);
    }
}
