using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

public sealed partial class CooldownNode
{
    protected override void VisitLoad(CooldownNodeProperties source)
    {
        base.VisitLoad(source);
        if (source.Cooldown != null)
        {
            CooldownDuration = source.Cooldown.ToRandomTimeSpan();
        }
    }

    protected override void VisitSave(CooldownNodeProperties target)
    {
        base.VisitSave(target);
        target.Cooldown = CooldownDuration.ToProperties();
    }

    /// <summary>
    /// While the cooldown runs the child is not ticked and the node fails. Otherwise the child is
    /// ticked; when it succeeds a new cooldown, drawn from CooldownDuration, starts.
    /// </summary>
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        if (StartTimestamp != null && GetCooldownTimeLeft() > TimeSpan.Zero)
        {
            return NodeStatus.Failure;
        }

        StartTimestamp = null;
        var status = await TickChild(cancellationToken);
        if (status == NodeStatus.Success)
        {
            CurrentCooldownDuration = CooldownDuration.GenerateRandomValue();
            StartTimestamp = TimeSpan.FromMilliseconds(Environment.TickCount64);
        }

        return status;
    }
}

public sealed partial class DebounceNode
{
    private NodeStatus? debouncedStatus;

    private static TimeSpan Now() => Stopwatch.GetElapsedTime(0);

    protected override void VisitLoad(DebounceNodeProperties source)
    {
        base.VisitLoad(source);
        DoNotBlock = source.DoNotBlock;
        if (source.ActivationTimeout != null)
        {
            ActivationTimeoutDuration = source.ActivationTimeout.ToRandomTimeSpan();
        }

        if (source.DeactivationTimeout != null)
        {
            DeactivationTimeoutDuration = source.DeactivationTimeout.ToRandomTimeSpan();
        }
    }

    protected override void VisitSave(DebounceNodeProperties target)
    {
        base.VisitSave(target);
        target.DoNotBlock = DoNotBlock;
        target.ActivationTimeout = ActivationTimeoutDuration.ToProperties();
        target.DeactivationTimeout = DeactivationTimeoutDuration.ToProperties();
    }

    /// <summary>
    /// The child's Success is passed on only after the child has kept succeeding for the activation
    /// delay, its Failure only after it has kept failing for the deactivation delay. While a delay
    /// is pending the node reports Running, or, with DoNotBlock, the result it passed on last
    /// (Failure at first).
    /// </summary>
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var status = await TickChild(cancellationToken);
        switch (status)
        {
            case NodeStatus.Success:
                DeactivationStartTimestamp = null;
                if (debouncedStatus == NodeStatus.Success)
                {
                    return status;
                }

                if (ActivationStartTimestamp == null)
                {
                    ActivationCurrentTimeoutDuration = ActivationTimeoutDuration.GenerateRandomValue();
                    ActivationStartTimestamp = Now();
                }

                if (GetActivationTimeoutTimeLeft() >= ActivationCurrentTimeoutDuration)
                {
                    ActivationStartTimestamp = null;
                    debouncedStatus = status;
                    return status;
                }

                return Pending();
            case NodeStatus.Failure:
                ActivationStartTimestamp = null;
                if (debouncedStatus is null or NodeStatus.Failure)
                {
                    debouncedStatus = status;
                    return status;
                }

                if (DeactivationStartTimestamp == null)
                {
                    DeactivationCurrentTimeoutDuration = DeactivationTimeoutDuration.GenerateRandomValue();
                    DeactivationStartTimestamp = Now();
                }

                if (GetDeactivationTimeoutTimeLeft() >= DeactivationCurrentTimeoutDuration)
                {
                    DeactivationStartTimestamp = null;
                    debouncedStatus = status;
                    return status;
                }

                return Pending();
            default:
                return status;
        }
    }

    private NodeStatus Pending() => DoNotBlock ? debouncedStatus ?? NodeStatus.Failure : NodeStatus.Running;
}

public sealed partial class InterrupterNode
{
    /// <summary>
    /// Ticks the condition (first child) each time; while it does not hold the Then child (second
    /// child) runs and its status is reported. Once the condition holds, a running Then child is
    /// cancelled and the node fails.
    /// </summary>
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var condition = ConditionNode;
        var then = ThenNode;
        if (condition == null || then == null)
        {
            return NodeStatus.Failure;
        }

        if (await condition.Tick(cancellationToken) == NodeStatus.Success)
        {
            then.Cancel();
            return NodeStatus.Failure;
        }

        return await then.Tick(cancellationToken);
    }
}

public sealed partial class TimeoutNode
{
    /// <summary>
    /// True while a run of the child is being timed.
    /// </summary>
    public bool IsActive => StartTimestamp != null;

    /// <summary>
    /// What is left of the current run's duration; zero when no run is timed.
    /// </summary>
    public TimeSpan TimeLeft => StartTimestamp == null ? TimeSpan.Zero : TimeSpan.FromTicks(Math.Max(0, (CurrentTimeoutDuration - GetTimeoutTimeLeft()).Ticks));
}
