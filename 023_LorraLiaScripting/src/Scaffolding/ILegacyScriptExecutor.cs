/*
 * Contracts for running legacy scripts: a base executor exposes output, run state, cancellation
 * and arguments, and two function variants add Execute, with or without one input.
 */
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Scaffolding;

public interface ILegacyScriptExecutor : IDisposableReactiveObject
{
    CircularSourceList<string> Output { get; }

    bool IsRunning { get; }
    
    CancellationToken CancellationToken { get; }

    void SetArgs(ScriptExecutorArgs args);
}

public interface ILegacyScriptFunction<T> : ILegacyScriptExecutor
{
    Task<T> Execute();
}

public interface ILegacyScriptFunction<in T, TResult> : ILegacyScriptExecutor
{
    Task<TResult> Execute(T input);
}
