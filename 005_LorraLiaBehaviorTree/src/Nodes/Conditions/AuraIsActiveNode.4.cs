/*
 * Condition node named "Aura Is Active" exposing a get-only linked-aura state evaluator.
 */
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Aura Is Active")]
public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
