/*
 * Holds the state of a behavior tree document's root: a cache of trees keyed by id, which tree is
 * main and which is selected, pause and ticking flags, and layout options for the node graph
 * editor. MainTree and SelectedTree look up their ids in the BehaviorTrees cache on every read. An
 * id that the cache does not hold gives null, not an exception.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BlazorReteJs.Api;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Blazor.Rendering;
using TordaLor.Bindings;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

[AuraEntity(Name = "Behavior Tree Root")]
public sealed class BehaviorTreeRootNode : NodeBase<BTRootNodeProperties>, IBehaviorTreeRootNode
{
    /// <summary>
    /// The root accepts no inputs and no outputs.
    /// </summary>
    public override int MaxInputs => 0;

    public override int MaxOutputs => 0;

    /// <summary>
    /// A key into BehaviorTrees, which need not be present in the cache.
    /// </summary>
    public string? MainTreeId { get; set; }

    public string? SelectedTreeId { get; set; }

    public bool IsPaused { get; [UsedImplicitly] private set; }

    public bool IsLoaded { get; set; }

    public AnnotatedBoolean EnableTickingState { get; set; }

    public AnnotatedBoolean IsTicking { get; [UsedImplicitly] private set; }

    /// <summary>
    /// True when a main id is set and the cache holds at least one tree. It does not check that the
    /// main id itself is among the cached keys.
    /// </summary>
    public bool MainTreeHasNodes => MainTreeId != null && BehaviorTrees.KeyValues.IsNotNullOrEmpty();

    public ReteArrangeDirection ArrangeDirection { get; set; } = ReteArrangeDirection.LeftToRight;

    public IBehaviorTreeNode? MainTree => MainTreeId == null ? null : BehaviorTrees.Lookup(MainTreeId).ValueOrDefault();

    public IBehaviorTreeNode? SelectedTree => SelectedTreeId == null ? null : BehaviorTrees.Lookup(SelectedTreeId).ValueOrDefault();

    public double TickPeriodInMs { get; set; } = 0;

    public bool ShowBackground { get; set; } = true;

    public bool AutoArrange { get; set; } = true;

    public bool ArrangeAnimate { get; set; } = false;

    public IObservableCache<IBehaviorTreeNode, string> BehaviorTrees { get; }

    public ISourceList<string> RecentlyOpenedBehaviorTreeIds { get; }

    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; } = ReteArrangeAlgorithm.DependencySorting;

    public IAuraListStateEvaluator EnablingCondition { get; }

    public IAuraListStateEvaluator LinkedAuras { get; }
}
