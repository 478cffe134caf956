using System;
using System.Diagnostics;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

/// <summary>
/// Decorator that blocks its child until CooldownDuration has passed since StartTimestamp.
/// </summary>
[AuraEntity(Name = "Cooldown", Category = "Behavior Tree")] 
public sealed class CooldownNode : DecoratorNode<CooldownNodeProperties>
{
    [AuraProperty] 
    public RandomTimeSpan CooldownDuration { get; set; }
    
    public TimeSpan CurrentCooldownDuration { get; }
    
    public TimeSpan? StartTimestamp { get; }
    
    public TimeSpan GetCooldownTimeLeft()
    {
        var currentTicks = Stopwatch.GetTimestamp();
        var now = TimeSpan.FromTicks((long)(currentTicks * ((double)TimeSpan.TicksPerSecond / Stopwatch.Frequency)));
        // `??` applies to the whole lifted difference. When StartTimestamp is null, the
        // subtraction gives null and the result is TimeSpan.Zero.
        return StartTimestamp + CurrentCooldownDuration - now ?? TimeSpan.Zero;
    }
}
