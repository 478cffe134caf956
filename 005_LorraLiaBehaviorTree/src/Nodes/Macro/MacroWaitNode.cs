/*
 * A wait macro action node. Its wait duration is a RandomTimeSpan that is loaded from, and saved
 * to, the properties' Timeout. Each tick records a start time from the system's millisecond tick
 * counter and then runs DoWait as a task. GetWaitTimeLeft compares that recorded start with the
 * current tick count to report the remaining time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Macro;

[AuraEntity(Name = "Wait", Category = "Macro")]
public partial class MacroWaitNode : ActionNode<MacroWaitNodeProperties>
{
    public override int MaxOutputs => 1;

    [AuraProperty]
    public RandomTimeSpan WaitDuration { get; set; }

    public TimeSpan CurrentWaitDuration { get; private set; }

    public TimeSpan? StartTimestamp { get; private set; }

    public TimeSpan GetWaitTimeLeft()
    {
        var startTimestamp = StartTimestamp;

        // Before the first tick there is no start time, so the remaining time is zero.
        if (startTimestamp == null)
        {
            return TimeSpan.Zero;
        }

        var now = TimeSpan.FromMilliseconds(Environment.TickCount64);
        // For example, a 5 s wait started at 10000 ms and checked at 12000 ms leaves 3 s; past the
        // end the result goes negative, since nothing clamps it.
        return CurrentWaitDuration - (now - startTimestamp.Value);
    }

    protected override void VisitLoad(MacroWaitNodeProperties source)
    {
        base.VisitLoad(source);
        // A null Timeout leaves the current WaitDuration as it was.
        if (source.Timeout != null)
        {
            WaitDuration = source.Timeout.ToRandomTimeSpan();
        }
    }

    protected override void VisitSave(MacroWaitNodeProperties target)
    {
        base.VisitSave(target);
        target.Timeout = WaitDuration.ToProperties();
    }

    protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        // The timestamp is taken before the task is queued, so the elapsed time also counts any
        // scheduling delay.
        StartTimestamp = TimeSpan.FromMilliseconds(Environment.TickCount64);

        return Task<NodeStatus>.Factory.StartNew(DoWait, cancellationToken);
    }
}
