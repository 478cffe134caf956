using System.Threading;
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// Compiled legacy script: the generated ScriptAction class implements this (see the templates of
/// ScriptCompiler); its arguments are set once after loading.
/// </summary>
public interface IScriptExecutor : IDisposableReactiveObject
{
    string Output { get; }

    bool IsRunning { get; }

    CancellationToken CancellationToken { get; }

    void SetArgs(ScriptExecutorArgs args);
}

/// <summary>
/// Legacy script whose run produces a value of type T.
/// </summary>
public interface IScriptFunction<T> : IScriptExecutor
{
    Task<T> Execute();
}

/// <summary>
/// Legacy script that takes one input and produces a result.
/// </summary>
public interface IScriptFunction<in T, TResult> : IScriptExecutor
{
    Task<TResult> Execute(T input);
}
