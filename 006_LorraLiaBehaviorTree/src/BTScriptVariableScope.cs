/*
 * Marks whether a script variable is global or local to its scope.
 */
namespace LorraLia.BehaviorTree;

public enum BTScriptVariableScope
{
    Global,
    Local
}
