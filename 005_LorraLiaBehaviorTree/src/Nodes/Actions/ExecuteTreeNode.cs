using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that starts another tree; LinkedBehaviorTree is null when none is linked.
/// </summary>
[AuraEntity(Name = "Run Tree")]
public sealed partial class ExecuteTreeNode : ActionNode<ExecuteTreeNodeProperties>, IHasLinkedAuras
{
    [Unity.Dependency]
    public IAuraListStateEvaluator LinkedAuras { get; init; }

    [CanBeNull]
    public IBehaviorTree LinkedBehaviorTree => LinkedAuras?.BehaviorTreesById.Items.FirstOrDefault();
}
