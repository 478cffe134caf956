using System.Reactive.Linq;
using LorraLia.BehaviorTree.Metadata;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Blazor.Helpers;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that runs a macro; LinkedBehaviorTree may be null when none is resolved.
/// </summary>
[AuraEntity(Name = "Run Macro")]
public sealed class ExecuteMacroNode : ActionNode<ExecuteMacroNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }

    /// <summary>
    /// Null when no tree is linked, so callers must check before use.
    /// </summary>
    [CanBeNull]
    public IBehaviorTree LinkedBehaviorTree { get; }
}
