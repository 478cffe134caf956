using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that runs a macro; LinkedBehaviorTree may be null when none is resolved.
/// </summary>
[AuraEntity(Name = "Run Macro")]
public sealed partial class ExecuteMacroNode : ActionNode<ExecuteMacroNodeProperties>, IHasLinkedAuras
{
    [Unity.Dependency]
    public IAuraListStateEvaluator LinkedAuras { get; init; }

    /// <summary>
    /// Null when no tree is linked, so callers must check before use.
    /// </summary>
    [CanBeNull]
    public IBehaviorTree LinkedBehaviorTree => LinkedAuras?.BehaviorTreesById.Items.FirstOrDefault();
}
