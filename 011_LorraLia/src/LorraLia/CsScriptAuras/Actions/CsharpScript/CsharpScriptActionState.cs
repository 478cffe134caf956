/*
 * Values a C# script action reports through its ScriptState property.
 */
namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

public enum CsharpScriptActionState
{
    Idle,
    Running
}
