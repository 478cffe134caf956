/*
 * Sealed property record for the force-failure decorator, declaring version 1.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Decorators;

public sealed record ForceFailureNodeProperties : DecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}
