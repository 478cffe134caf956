/*
 * Empty abstract record that marks property sets for action nodes.
 */
namespace LorraLia.BehaviorTree.Nodes;

public abstract record ActionNodePropertiesBase : NodePropertiesBase
{
}
