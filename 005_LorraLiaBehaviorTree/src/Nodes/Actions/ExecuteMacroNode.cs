using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that runs a macro; LinkedBehaviorTree may be null when none is resolved.
/// </summary>
[AuraEntity(Name = "Run Macro")]
public sealed partial class ExecuteMacroNode : ActionNode<ExecuteMacroNodeProperties>, IHasLinkedAuras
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

    /// <summary>
    /// Null when no tree is linked, so callers must check before use.
    /// </summary>
    [CanBeNull]
    public IBehaviorTree LinkedBehaviorTree => LinkedAuras?.BehaviorTreesById.Items.FirstOrDefault();
}
