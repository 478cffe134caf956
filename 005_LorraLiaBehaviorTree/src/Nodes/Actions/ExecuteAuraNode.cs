using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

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

    [Unity.Dependency]
    public IAuraListStateEvaluator LinkedAuras { get; init; }
}
