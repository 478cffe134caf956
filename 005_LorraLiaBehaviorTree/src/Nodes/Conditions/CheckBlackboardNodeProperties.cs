/*
 * Settings record for a blackboard-check condition, holding script project properties and a
 * version that defaults to 1.
 */
using LorraLia.Scripting.Projects;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

public sealed record CheckBlackboardNodeProperties : BTConditionNodePropertiesBase
{
    public EyeProjectProperties ProjectProperties { get; set; }

    public override int Version { get; set; } = 1;
}
