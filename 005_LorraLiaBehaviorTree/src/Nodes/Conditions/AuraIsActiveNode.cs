using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

/// <summary>
/// Condition node whose result comes from the linked auras it evaluates.
/// </summary>
[AuraEntity(Name = "Aura Is Active")]
public sealed partial class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>, IHasLinkedAuras
{
    private readonly IAuraListStateEvaluator linkedAuras;

    /// <summary>
    /// Made by the container; it follows the node's context, in whose shared services it finds the linked items.
    /// </summary>
    [Unity.Dependency]
    public IAuraListStateEvaluator LinkedAuras
    {
        get => linkedAuras;
        init => linkedAuras = value.InheritContext(this).AddTo(Anchors);
    }
}
