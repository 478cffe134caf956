using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared.Scaffolding;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public sealed partial class BehaviorTreeRootNode
{
    /// <summary>
    /// The trees are the root's children, by id. While EnableTicking is on the root ticks itself, waiting a period
    /// drawn from TickPeriod after each tick. The root holds the blackboard its nodes share.
    /// </summary>
    public BehaviorTreeRootNode()
    {
        Blackboard = new BehaviorTreeBlackboard().AddTo(Anchors);
        BehaviorTrees = ChildrenSource.Connect()
            .Filter(x => x is IBehaviorTreeNode)
            .Transform(x => (IBehaviorTreeNode) x)
            .AsObservableCache()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.EnableTicking, x => x.TickPeriod, (enabled, period) => new { IsEnabled = enabled == true, Period = period })
            .Select(x => x.IsEnabled
                ? Observable.Defer(() => Observable.Timer(x.Period.GenerateRandomValue()))
                    .SelectMany(_ => Observable.FromAsync(Tick))
                    .Repeat()
                : Observable.Empty<NodeStatus>())
            .Switch()
            .Subscribe()
            .AddTo(Anchors);
    }

    /// <summary>
    /// Ticks the main tree while the enabling condition is met; without a main tree, or while it is not met, the root is Idle.
    /// </summary>
    protected override Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var mainTree = MainTree;
        return mainTree == null || !IsEnablingConditionMet ? Task.FromResult(NodeStatus.Idle) : mainTree.Tick(cancellationToken);
    }

    protected override void VisitLoad(BehaviorTreeRootProperties source)
    {
        base.VisitLoad(source);
        MainTreeId = source.MainTreeId;
        TickPeriod = source.TickPeriod?.ToRandomTimeSpan() ?? TickPeriod;
        if (EnablingCondition != null && source.EnablingCondition != null)
        {
            EnablingCondition.Properties = source.EnablingCondition;
        }
    }

    protected override void VisitSave(BehaviorTreeRootProperties target)
    {
        base.VisitSave(target);
        target.MainTreeId = MainTreeId;
        target.TickPeriod = TickPeriod.ToProperties();
        target.EnablingCondition = EnablingCondition?.Properties;
    }
}
