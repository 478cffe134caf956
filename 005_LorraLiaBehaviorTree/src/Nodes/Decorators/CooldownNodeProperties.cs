/*
 * Holds the settings of a cooldown decorator node: a single time period, with this settings shape
 * at version 1.
 */
using System;
using System.Reactive;
using TordaLor.Scaffolding;
using TordaLor.UI;
using Unit = System.Reactive.Unit;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

public sealed record CooldownNodeProperties : BTDecoratorNodePropertiesBase
{
    public TimePeriodProperties Cooldown { get; set; } 

    public override int Version { get; set; } = 1;
}
