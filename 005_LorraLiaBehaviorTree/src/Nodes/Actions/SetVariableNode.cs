/*
 * Defines a behavior tree action node for setting a variable, with its name, type, editor type and
 * scope, an optional script, and a second scope and name for another variable.
 */
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Set Variable")]
public sealed partial class SetVariableNode : ActionNode<SetVariableNodeProperties>
{
    [AuraProperty]
    public string VariableName { get; set; }

    [AuraProperty]
    public IAuraScript? Script { get; }

    [AuraProperty]
    public BTScriptVariableType VariableType { get; set; }

    [AuraProperty]
    public BTScriptVariableEditorType EditorType { get; set; }

    [AuraProperty]
    public BTScriptVariableScope VariableScope { get; set; }

    [AuraProperty]
    public BTScriptVariableScope OtherVariableScope { get; set; }

    [AuraProperty]
    public string? OtherVariableName { get; set; }

    /// <summary>
    /// Filled by the Unity container through the Dependency attribute; null! only quiets the
    /// nullable check until injection.
    /// </summary>
    [Dependency]
    public IConfigSerializer ConfigSerializer { get; set; } = null!;

    public bool IsReadOnly { get; }

    public ICommandWrapper ResetToDefaultCommand { get; }

    /// <summary>
    /// Nullable, so a null value here is allowed alongside a set variable name.
    /// </summary>
    public string? LiteralVariableValueAsString { get; set; }

    public BTScriptVariableType[] KnowsVariableTypes { get; set; }
}
