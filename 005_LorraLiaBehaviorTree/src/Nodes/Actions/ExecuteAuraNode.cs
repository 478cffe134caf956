using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that runs the linked auras, with Times and Strategy controlling how.
/// </summary>
[AuraEntity(Name = "Run Aura")]
public sealed partial class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>, IHasLinkedAuras
{
    /// <summary>
    /// Number of runs; it is not stored as an aura property, unlike Strategy.
    /// </summary>
    public int Times { get; set; }

    [AuraProperty]
    public ExecuteAuraStrategy Strategy { get; set; }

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
