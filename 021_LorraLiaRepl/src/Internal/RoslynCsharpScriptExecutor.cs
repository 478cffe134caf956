/*
 * Runs a Roslyn Script<T> directly. Each call to RunAsync passes the globals and token to
 * Script.RunAsync and keeps only the return value, dropping the rest of the resulting script
 * state.
 */
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis.Scripting;

namespace LorraLia.Repl.Internal;

[Obsolete("Replaced with CompiledCsharpScriptExecutor")]
internal sealed class RoslynCsharpScriptExecutor<T> : IAuraScriptExecutor<T>
{
    public Script<T> Script { get; }

    public RoslynCsharpScriptExecutor(Script<T> script)
    {
        Script = script;
    }

    public async Task<AuraScriptState<T>> RunAsync(
        object globals,
        CancellationToken cancellationToken)
    {
        var runResult = await Script.RunAsync(globals, cancellationToken).ConfigureAwait(false);
        return new AuraScriptState<T>(runResult.ReturnValue);
    }
}
