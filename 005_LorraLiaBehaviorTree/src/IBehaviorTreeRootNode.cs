/*
 * Declares the root of a behavior-tree document. It keeps a cache of trees keyed by string id, and
 * a main and a selected tree, each chosen by a settable id and read back through a getter-only
 * tree. It also holds ticking state and period, display and layout settings, and a source list of
 * recently opened tree ids.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BlazorReteJs.Api;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public interface IBehaviorTreeRootNode : INode<BehaviorTreeRootProperties>
{
    String MainTreeId { get; set; }
    Boolean IsLoaded { get; set; }
    /// <summary>
    /// IsActive and IsTicking are getter-only here; EnableTicking is the one that can be set.
    /// </summary>
    AnnotatedBoolean IsActive { get; }
    AnnotatedBoolean IsTicking { get; }
    AnnotatedBoolean EnableTicking { get; set; }
    IBehaviorTreeNode MainTree { get; }
    String SelectedTreeId { get; set; }
    IBehaviorTreeNode SelectedTree { get; }
    RandomTimeSpan TickPeriod { get; set; }
    BTDisplayMode DisplayMode { get; set; }
    BTKind TreeKind { get; set; }
    Boolean ShowBackground { get; set; }
    Boolean AutoArrange { get; set; }
    Boolean ArrangeAnimate { get; set; }
    ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
    ReteArrangeDirection ArrangeDirection { get; set; }
    IObservableCache<IBehaviorTreeNode, String> BehaviorTrees { get; }
    ISourceList<String> RecentlyOpenedBehaviorTreeIds { get; }
}
