/*
 * Common surface of every executor: an output list, a running flag, a cancellation token and an
 * argument setter.
 */
using System.Threading;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Scaffolding;

public interface IScriptExecutor : IDisposableReactiveObject
{
    CircularSourceList<string> Output { get; }
    
    bool IsRunning { get; }
    
    CancellationToken CancellationToken { get; }

    void SetArgs(ScriptExecutorArgs args);
}
