using DynamicData;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;
using BlazorReteJs.Api;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using ReactiveUI;

namespace LorraLia.BehaviorTree;

/// <summary>
/// Root of the editor. It holds several trees in BehaviorTrees and the settings for ticking,
/// pausing, layout and enabling that apply to them.
/// </summary>
[AuraEntity(Name = "Behavior Tree Root")]
public sealed partial class BehaviorTreeRootNode : NodeBase<BehaviorTreeRootProperties>, IBehaviorTreeRootNode
{
    private RandomTimeSpan tickPeriod = TimeSpan.FromSeconds(1);
    private AnnotatedBoolean enableTicking = new(true);
    private readonly IAuraListStateEvaluator enablingCondition;

    [AuraProperty] 
    public string MainTreeId { get; set; }
    
    [AuraProperty] 
    public string SelectedTreeId { get; set; }
    
    [AuraProperty] 
    public bool IsLoaded { get; set; }
    
    /// <summary>
    /// The root accepts no inputs, so it can only start a graph. Its single output allows exactly
    /// one child link.
    /// </summary>
    public override int MaxInputs => 0;
    public override int MaxOutputs => 1;
    
    /// <summary>
    /// The tick period is a RandomTimeSpan, so the interval between ticks may vary; one second until a period is
    /// loaded.
    /// </summary>
    [AuraProperty] 
    public RandomTimeSpan TickPeriod
    {
        get => tickPeriod;
        set => this.RaiseAndSetIfChanged(ref tickPeriod, value);
    }
    
    [AuraProperty]
    public BTDisplayMode DisplayMode { get; set; }
    
    [AuraProperty]
    public BTKind TreeKind { get; set; }
    
    [AuraProperty]
    public BTExceptionHandlingStrategy ExceptionHandlingStrategy { get; set; }
    
    [AuraProperty]
    public BTExecutionMode ExecutionMode { get; set; }
    
    public IComplexAuraTrigger Triggers { get; }
    
    public bool ShowBackground { get; set; }
    
    public bool AutoArrange { get; set; }
    
    public bool ArrangeAnimate { get; set; }
    
    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
    
    /// <summary>
    /// While on (as it is from the start), the root ticks itself every TickPeriod.
    /// </summary>
    public AnnotatedBoolean EnableTicking
    {
        get => enableTicking;
        set => this.RaiseAndSetIfChanged(ref enableTicking, value);
    }

    public ReteArrangeDirection ArrangeDirection { get; set; }
    
    public AnnotatedBoolean IsTicking { get; }
    
    public AnnotatedBoolean IsActive { get; }
    
    /// <summary>
    /// Met while the enabling condition links nothing or its linked items are active (as its evaluator combines them).
    /// </summary>
    public AnnotatedBoolean IsEnablingConditionMet => EnablingCondition == null || EnablingCondition.Count == 0 || EnablingCondition.IsActive == true;
    
    public bool IsPaused { get; }

    public bool MainTreeHasNodes => MainTree?.Children.Count > 0;

    public IBehaviorTreeNode MainTree => MainTreeId == null ? null : BehaviorTrees.Lookup(MainTreeId).ValueOrDefault();
    
    public IBehaviorTreeNode SelectedTree => SelectedTreeId == null ? null : BehaviorTrees.Lookup(SelectedTreeId).ValueOrDefault();
    
    /// <summary>
    /// Trees are keyed by their string id. MainTreeId and SelectedTreeId select entries from this
    /// cache.
    /// </summary>
    public IObservableCache<IBehaviorTreeNode, string> BehaviorTrees { get; }
    
    public ISourceList<string> RecentlyOpenedBehaviorTreeIds { get; }
    /// <summary>
    /// Made by the container; it follows the root's context, in whose shared services it finds the linked items.
    /// </summary>
    [Unity.Dependency]
    public IAuraListStateEvaluator EnablingCondition
    {
        get => enablingCondition;
        init => enablingCondition = value.InheritContext(this).AddTo(Anchors);
    }
    public IAuraListStateEvaluator LinkedAuras { get; }
}
