using LorraLia.BehaviorTree.Editor;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// Template keys of the macro nodes; the editors and descriptions of macro nodes are registered
/// under the common behavior-tree node template keys.
/// </summary>
public static class MacroNodeKeys
{
    public const string ReturnEditor = BTTemplateKeys.Editor;
    public const string ReturnDescription = BTTemplateKeys.Description;
    public const string WaitEditor = BTTemplateKeys.Editor;
    public const string WaitDescription = BTTemplateKeys.Description;
}
