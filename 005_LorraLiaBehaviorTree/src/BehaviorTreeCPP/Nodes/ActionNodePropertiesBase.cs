/*
 * Empty abstract record that gives action node property sets the shared property base and
 * interface.
 */
using LorraLia.Shared.Model;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;

public abstract record ActionNodePropertiesBase : AuraPropertiesBase, IActionNodeProperties
{
}
