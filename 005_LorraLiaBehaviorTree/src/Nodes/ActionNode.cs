/*
 * Abstract base for action nodes: the sealed TickInternal forwards every tick, with its
 * cancellation token, to the subclass's TickAction, and MaxOutputs reports zero.
 */
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes;

public abstract class ActionNode<T> : NodeBase<T>, IActionNode
    where T : BTActionNodePropertiesBase, new()
{
    protected abstract Task<NodeStatus> TickAction(CancellationToken cancellationToken);

    protected sealed override Task<NodeStatus> TickInternal(CancellationToken cancellationToken) => TickAction(cancellationToken);

    public override int MaxOutputs => 0;
}
