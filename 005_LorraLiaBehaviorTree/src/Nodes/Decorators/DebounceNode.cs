using System;
using System.Diagnostics;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

/// <summary>
/// Decorator with separate activation and deactivation delays. DoNotBlock controls whether the
/// child is blocked while a delay is pending.
/// </summary>
[AuraEntity(Name = "Debounce", Category = "Behavior Tree")] 
public sealed partial class DebounceNode : DecoratorNode<DebounceNodeProperties>
{
    [AuraProperty] 
    public bool DoNotBlock { get; set; }
    
    [AuraProperty] 
    public RandomTimeSpan ActivationTimeoutDuration { get; set; }
    
    public TimeSpan? ActivationStartTimestamp { get; private set; }

    /// <summary>
    /// The value drawn from ActivationTimeoutDuration for the current run.
    /// </summary>
    public TimeSpan ActivationCurrentTimeoutDuration { get; private set; }
    
    public TimeSpan GetActivationTimeoutTimeLeft()
    {
        // Gives TimeSpan.Zero when no activation timer is running, because a null timestamp makes
        // the whole difference null.
        return Now() - ActivationStartTimestamp ?? TimeSpan.Zero;
    }
    
    [AuraProperty] 
    public RandomTimeSpan DeactivationTimeoutDuration { get; set; }
    
    public TimeSpan? DeactivationStartTimestamp { get; private set; }

    /// <summary>
    /// The value drawn from DeactivationTimeoutDuration for the current run.
    /// </summary>
    public TimeSpan DeactivationCurrentTimeoutDuration { get; private set; }
    
    public TimeSpan GetDeactivationTimeoutTimeLeft()
    {
        // Same null rule as activation: no deactivation start timestamp means the result is
        // TimeSpan.Zero.
        return Now() - DeactivationStartTimestamp ?? TimeSpan.Zero;
    }
}
