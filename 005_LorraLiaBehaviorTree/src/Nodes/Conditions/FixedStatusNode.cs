/*
 * Defines a condition node whose tick returns a stored status, which is loaded from and saved to
 * its properties object.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Fixed Status")]
public sealed class FixedStatusNode : ConditionNode<FixedStatusNodeProperties>
{
    public NodeStatus StatusValue { get; set; }

    protected override void VisitLoad(FixedStatusNodeProperties source)
    {
        // Base handling runs before the node's own field is copied, the same order as in
        // VisitSave.
        base.VisitLoad(source);
        StatusValue = source.Status;
    }

    protected override void VisitSave(FixedStatusNodeProperties target)
    {
        base.VisitSave(target);
        target.Status = StatusValue;
    }

    /// <summary>
    /// Completes synchronously with StatusValue and ignores the cancellation token.
    /// </summary>
    protected override Task<NodeStatus> TickCondition(CancellationToken cancellationToken) => Task.FromResult(StatusValue);
}
