using LorraLia.BehaviorTree.Metadata;
using LorraLia.Shared;
using LorraLia.Shared.Helpers;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

/// <summary>
/// Condition node whose result comes from the linked auras it evaluates.
/// </summary>
[AuraEntity(Name = "Aura Is Active")]
public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
