/*
 * A decorator that ticks its child and turns every result other than Error into Failure, so a
 * success from the child becomes a failure.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

[AuraEntity(Name = "Force Failure", Category = "Behavior Tree")]
public class ForceFailureNode : DecoratorNode<ForceFailureNodeProperties>
{
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var result = await TickChild(cancellationToken);

        // Error passes through unchanged, so a fault in the child is not hidden behind an ordinary
        // failure.
        if (result == NodeStatus.Error)
        {
            return NodeStatus.Error;
        }

        return NodeStatus.Failure;
    }
}
