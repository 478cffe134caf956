using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Metadata;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Blazor.Helpers;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that starts another tree; LinkedBehaviorTree is null when none is linked.
/// </summary>
[AuraEntity(Name = "Run Tree")]
public sealed class ExecuteTreeNode : ActionNode<ExecuteTreeNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }

    [CanBeNull]
    public IBehaviorTree LinkedBehaviorTree { get; }
}
