/*
 * Lists how a script variable's value is edited: as a literal, a binding, a variable or custom
 * code.
 */
namespace LorraLia.BehaviorTree;

public enum BTScriptVariableEditorType
{
    Literal,
    Binding,
    Variable,
    CustomCode,
}
