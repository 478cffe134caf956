/*
 * Carries the value a script run returned, typed as T.
 */
namespace LorraLia.Repl;

public readonly record struct AuraScriptState<T>(T ReturnValue);
