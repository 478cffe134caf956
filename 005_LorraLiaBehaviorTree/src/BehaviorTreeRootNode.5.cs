/*
 * Root node of a behavior tree graph that holds main and selected tree ids with their resolved
 * trees, a cache of trees keyed by string, and the paused, loaded, tick and layout settings.
 */
namespace LorraLia.BehaviorTree;

[AuraEntity(Name = "Behavior Tree Root")]
public sealed class BehaviorTreeRootNode : NodeBase<BehaviorTreeRootProperties>, IBehaviorTreeRootNode
{
    /// <summary>
    /// A root takes no incoming connections; with a limit of one output, it can feed only a single
    /// child.
    /// </summary>
    public override int MaxInputs => 0;

    public override int MaxOutputs => 1;
    
    public string? MainTreeId { get; set; }
    
    public string? SelectedTreeId { get; set; }
    
    /// <summary>
    /// The setter is private, so code outside this class can read the paused state but cannot
    /// change it.
    /// </summary>
    public bool IsPaused { get; private set; }

    public bool IsLoaded { get; set; }
    
    public ReteArrangeDirection ArrangeDirection { get; set; }

    public IBehaviorTreeNode? MainTree { get; }

    public IBehaviorTreeNode? SelectedTree { get; }
    
    /// <summary>
    /// The tick period is measured in milliseconds: for example, 100 means one tick every 0.1
    /// seconds.
    /// </summary>
    public double TickPeriodInMs { get; set; }
    
    public bool ShowBackground { get; set; }
    
    public bool AutoArrange { get; set; }
    
    public bool ArrangeAnimate { get; set; }
    
    public IObservableCache<IBehaviorTreeNode, string> BehaviorTrees { get; }
    
    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
}
