using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

/// <summary>
/// Condition node that reports StatusValue as set.
/// </summary>
[AuraEntity(Name = "Fixed Status")]
public sealed class FixedStatusNode : ConditionNode<FixedStatusNodeProperties>
{
    public NodeStatus StatusValue { get; set; }

    protected override Task<NodeStatus> TickCondition(CancellationToken cancellationToken) => Task.FromResult(StatusValue);
}
