/*
 * Obsolete script wrapper around an Action of T that exposes the lambda parameter name
 * CodeCompleter gives for T.
 */
using System.CodeDom;
using LorraLia.Shared;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

[System.Obsolete("Legacy scripting system, replaced with ReplScript")]
public sealed class LegacyCsharpDynamicAction<T> : LegacyCsharpDynamicMethod<Action<T>>
{
    public string ParameterName => CodeCompleter.GetLambdaActionParameterName<T>();
}
