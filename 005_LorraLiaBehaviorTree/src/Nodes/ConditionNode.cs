/*
 * Abstract base for condition nodes: the sealed TickInternal hands each tick and its cancellation
 * token straight to the subclass's TickCondition, so subclasses cannot replace that dispatch.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.BehaviorTree.Nodes;

public abstract class ConditionNode<T> : NodeBase<T>, IConditionNode
        where T : BTConditionNodePropertiesBase, new()
{
    protected abstract Task<NodeStatus> TickCondition(CancellationToken cancellationToken);

    protected sealed override Task<NodeStatus> TickInternal(CancellationToken cancellationToken) => TickCondition(cancellationToken);
}
