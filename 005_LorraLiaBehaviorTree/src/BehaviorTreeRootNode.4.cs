/*
 * Root node of a behavior tree, registered as an entity named Behavior Tree Root. It holds the
 * settings for running and showing trees: the main and selected tree ids and nodes, the tick
 * period, and Rete layout options. It also holds a cache of trees keyed by string and an enabling
 * condition.
 */
using DynamicData;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.BehaviorTree.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Services.Reporting;
using TordaLor;
using TordaLor.Bindings;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity.Resolution;
using BlazorReteJs.Api;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;

namespace LorraLia.BehaviorTree;

[AuraEntity(Name = "Behavior Tree Root")]
public sealed class BehaviorTreeRootNode : NodeBase<BehaviorTreeRootProperties>, IBehaviorTreeRootNode
{
    /// <summary>
    /// A root takes no inputs and has at most one output, where its single subtree hangs.
    /// </summary>
    public override int MaxInputs => 0;
    public override int MaxOutputs => 1;

    public string MainTreeId { get; set; } = string.Empty;
    
    public string SelectedTreeId { get; set; } = string.Empty;

    /// <summary>
    /// The root is paused whenever IsLoaded is false. Otherwise the result comes from SelectedTree
    /// through InvokeFuncSafe: true when the tree's AggregationMode is anything other than Active.
    /// </summary>
    public bool IsPaused => !IsLoaded || SelectedTree.InvokeFuncSafe(r => r.AggregationMode != TreeExecutionMode.Active, true);
    
    public bool IsLoaded { get; set; }

    public bool IsTicking { get; }
    
    public ReteArrangeDirection ArrangeDirection { get; set; } = ReteArrangeDirection.Vertical;

    public IBehaviorTreeNode MainTree { get; }
    public IBehaviorTreeNode SelectedTree { get; }

    public double TickPeriodInMs { get; set; } = 16;

    public bool ShowBackground { get; set; }

    public bool AutoArrange { get; set; } = true;
    public bool ArrangeAnimate { get; set; } = true;
    public IObservableCache<IBehaviorTreeNode, string> BehaviorTrees { get; }
    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
    public IAuraListStateEvaluator EnablingCondition { get; }
}
