/*
 * An action node properties record that carries scripting project properties, initialized to a new
 * instance, plus an overridable version.
 */
using LorraLia.Scripting.Projects;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed record ExecuteScriptNodeProperties : BTActionNodePropertiesBase
{
    public EyeProjectProperties ProjectProperties { get; set; } = new();

    public override int Version { get; set; }
}
