/*
 * Behavior-tree action node whose tick always finishes at once with Failure, whatever the node's
 * state or the cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Always Failure", Category = "Behavior Tree")]
public sealed class AlwaysFailureNode : ActionNode<AlwaysFailureNodeProperties>
{
    public override string XmlName => "AlwaysFailure";

    /// <summary>
    /// Task.FromResult returns a task that is already complete, so no work is scheduled and the
    /// cancellation token is never checked.
    /// </summary>
    protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken) => Task.FromResult(NodeStatus.Failure);
}
