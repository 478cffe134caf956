/*
 * Decorator node that keeps a random cooldown duration in Configuration. It also holds the
 * duration and start time of the current cooldown, and reports how much of it is left.
 */
using System;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

[AuraEntity(Name = "Cooldown")]
public sealed class CooldownNode : DecoratorNode<CooldownNodeProperties>
{
    [AuraProperty]
    public RandomTimeSpan CooldownDuration
    {
        get => Configuration.CooldownDuration;
        set => Configuration.CooldownDuration = value;
    }

    public TimeSpan CurrentCooldownDuration { get; [UsedImplicitly] private set; }

    public TimeSpan? StartTimestamp { get; [UsedImplicitly] private set; }

    public TimeSpan GetCooldownTimeLeft()
    {
        // With no start time recorded, no cooldown is running, so a zero TimeSpan is returned.
        if (StartTimestamp == null)
        {
            return default;
        }
        var passed = BtContext.CurrentTick - StartTimestamp.Value;
        // Example: a 10 s cooldown that started at tick 3 s and is read at 5 s gives 10 − 2 = 8 s.
        // After the end, the result becomes negative.
        return CurrentCooldownDuration - passed;
    }
}
