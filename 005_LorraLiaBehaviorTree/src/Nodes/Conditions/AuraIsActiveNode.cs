using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

/// <summary>
/// Condition node whose result comes from the linked auras it evaluates.
/// </summary>
[AuraEntity(Name = "Aura Is Active")]
public sealed partial class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>, IHasLinkedAuras
{
    [Unity.Dependency]
    public IAuraListStateEvaluator LinkedAuras { get; init; }
}
