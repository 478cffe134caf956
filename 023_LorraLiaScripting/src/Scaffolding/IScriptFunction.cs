/*
 * Executors whose Execute yields a typed result, either without input or from one input.
 */
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Scaffolding;

public interface IScriptFunction<T> : IScriptExecutor
{
    Task<T> Execute();
}

/// <summary>
/// Because T is declared `in`, an executor for a base input type can serve where a derived input
/// type is expected.
/// </summary>
public interface IScriptFunction<in T, TResult> : IScriptExecutor
{
    Task<TResult> Execute(T input);
}
