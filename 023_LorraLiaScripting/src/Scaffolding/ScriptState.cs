/*
 * Names the states a script can be in, from not ready to running.
 */
namespace LorraLia.Scripting.Scaffolding;

public enum ScriptState
{
    NotReady,
    Compiling,
    ReadyToRun,
    Running
}
