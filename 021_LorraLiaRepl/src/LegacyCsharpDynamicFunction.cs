/*
 * Obsolete script wrapper around a Func from T to TResult that exposes the lambda parameter name
 * CodeCompleter gives for T.
 */
using System.CodeDom;
using LorraLia.Shared;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

[System.Obsolete("Legacy scripting system, replaced with CsharpScriptAction")]
public sealed class LegacyCsharpDynamicFunction<T, TResult> : LegacyCsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName => CodeCompleter.GetLambdaFuncParameterName<T>();
}
