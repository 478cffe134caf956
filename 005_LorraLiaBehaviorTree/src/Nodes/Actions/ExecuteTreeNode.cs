using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.Nodes.Actions;

/// <summary>
/// Action node that starts another tree; LinkedBehaviorTree is null when none is linked.
/// </summary>
[AuraEntity(Name = "Run Tree")]
public sealed partial class ExecuteTreeNode : ActionNode<ExecuteTreeNodeProperties>, IHasLinkedAuras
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

    [CanBeNull]
    public IBehaviorTree LinkedBehaviorTree => LinkedAuras?.BehaviorTreesById.Items.FirstOrDefault();
}
