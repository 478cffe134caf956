/*
 * An abstract base record for decorator node properties that adds nothing to its base.
 */
namespace LorraLia.BehaviorTree.Nodes;

public abstract record DecoratorNodePropertiesBase : NodePropertiesBase
{
}
