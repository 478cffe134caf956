/*
 * Holds a debounce decorator's settings: separate activation and deactivation time periods plus a
 * DoNotBlock flag, at version 2.
 */
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

public sealed record DebounceNodeProperties : BTDecoratorNodePropertiesBase
{
    public TimePeriodProperties ActivationTimeout { get; set; }

    public TimePeriodProperties DeactivationTimeout { get; set; }

    public bool DoNotBlock { get; set; }

    public override int Version { get; set; } = 2;
}
