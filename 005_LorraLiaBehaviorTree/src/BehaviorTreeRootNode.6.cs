// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable InconsistentlySynchronizedField
namespace LorraLia.BehaviorTree;

using BlazorReteJs.Api;
using DynamicData;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Prism;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;

/// <summary>
/// Root node of the behavior tree model, carrying BehaviorTreeRootProperties and exposing tree
/// selection, arrange options for the Rete view and a tick period.
/// </summary>
public sealed class BehaviorTreeRootNode : NodeBase<BehaviorTreeRootProperties>, IBehaviorTreeRootNode
{
    /// <summary>
    /// Uses the shared NodeNames.BehaviorTree constant instead of nameof, so renaming this class
    /// leaves its XmlName unchanged.
    /// </summary>
    public override string XmlName => NodeNames.BehaviorTree;
    
    /// <summary>
    /// Settable, while MainTree has no setter, so outside code can change only this id and not the
    /// MainTree reference.
    /// </summary>
    public string MainTreeId { get; set; }

    public string SelectedTreeId { get; set; }
    
    public bool IsPaused { get; }
    
    public bool IsLoaded { get; set; }
    
    public ReteArrangeDirection ArrangeDirection { get; set; }

    public IBehaviorTreeNode MainTree { get; }

    public IBehaviorTreeNode SelectedTree { get; }

    public double TickPeriodInMs { get; set; }
    
    public bool ShowBackground { get; set; }
    
    public bool AutoArrange { get; set; }
    
    public bool ArrangeAnimate { get; set; }

    /// <summary>
    /// DynamicData observable cache of trees keyed by string; it is read-only here, so subscribers
    /// can see changes but cannot edit the cache.
    /// </summary>
    public IObservableCache<IBehaviorTreeNode, string> BehaviorTrees { get; }
    
    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
}
