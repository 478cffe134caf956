/*
 * Empty abstract record that gives condition node property sets the shared property base and
 * interface.
 */
using DynamicData;
using TordaLor.Scaffolding;
using LorraLia.Shared.Model;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;

public abstract record ConditionNodePropertiesBase : AuraPropertiesBase, IConditionNodeProperties
{
}
