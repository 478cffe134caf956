/*
 * Settings record for a blackboard-setting action, holding a variable name, script project
 * properties and a version that defaults to 1.
 */
using LorraLia.Scripting.Projects;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed record SetBlackboardNodeProperties : BTActionNodePropertiesBase
{
    public string VariableName { get; set; }

    public EyeProjectProperties ProjectProperties { get; set; }

    public override int Version { get; set; } = 1;
}
