/*
 * Action node whose tick reports a stored status, loaded from its properties object and saved back
 * to it.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Fixed Status")]
public sealed class FixedStatusNode : ActionNode<FixedStatusNodeProperties>
{
    /// <summary>
    /// The setter is public, so a value set at runtime is what the next tick returns.
    /// </summary>
    public NodeStatus StatusValue { get; set; }

    protected override void VisitLoad(FixedStatusNodeProperties source)
    {
        base.VisitLoad(source);
        StatusValue = source.Status;
    }

    protected override void VisitSave(FixedStatusNodeProperties target)
    {
        base.VisitSave(target);
        target.Status = StatusValue;
    }

    /// <summary>
    /// Completes synchronously with the current StatusValue and ignores the cancellation token.
    /// </summary>
    protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken) => Task.FromResult(StatusValue);
}
