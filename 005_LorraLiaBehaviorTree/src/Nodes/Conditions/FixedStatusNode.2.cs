/*
 * Condition node tagged "Fixed Status" that holds one settable NodeStatus value.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Fixed Status")]
public sealed class FixedStatusNode : ConditionNode<FixedStatusNodeProperties>
{
    public NodeStatus StatusValue { get; set; }
}
