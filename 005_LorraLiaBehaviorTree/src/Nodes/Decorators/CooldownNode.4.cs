/*
 * Cooldown decorator node with an editable duration, plus a nullable start timestamp and a time
 * left that only this class can set.
 */
using System;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

[AuraEntity(Name = "Cooldown")]
public sealed class CooldownNode : DecoratorNode<CooldownNodeProperties>
{
    [AuraProperty]
    public TimeSpan CooldownDuration { get; set; }

    public TimeSpan? StartTimestamp { get; private set; }

    public TimeSpan CooldownTimeLeft { get; private set; }
}
