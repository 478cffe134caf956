/*
 * Condition node that holds a fixed NodeStatus value, which outside code can set.
 */
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Native;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Fixed Status")]
public sealed class FixedStatusNode : ConditionNode<FixedStatusNodeProperties>
{
    public NodeStatus StatusValue { get; set; }
}
