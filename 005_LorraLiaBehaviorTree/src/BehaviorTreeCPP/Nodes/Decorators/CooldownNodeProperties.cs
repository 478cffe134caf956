/*
 * Sealed property record for the cooldown decorator, declaring version 1.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Decorators;

public sealed record CooldownNodeProperties : DecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}
