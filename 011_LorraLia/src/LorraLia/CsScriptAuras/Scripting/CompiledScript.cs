/*
 * Uses the same compile-then-load steps as the bool variant, but the merged source is compiled as
 * a general script and loaded into a ScriptRunner instead of a typed function.
 */
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Services;
using TordaLor.Logging;

namespace LorraLia.CsScriptAuras.Scripting;

internal sealed class CompiledScript : ScriptBase<ScriptRunner>
{
    private readonly IScriptSourceFormatter sourceFormatter;
    private readonly IScriptCompiler scriptCompiler;

    public CompiledScript(IScriptSourceFormatter sourceFormatter, IScriptCompiler scriptCompiler)
    {
        this.sourceFormatter = sourceFormatter;
        this.scriptCompiler = scriptCompiler;
    }

    protected override Task<ScriptCompilationResult> CompileAsync(IFluentLog log)
    {
        var formattedSource = sourceFormatter.FormatScripts(this);
        // Context from the base class is passed with the merged text into compilation, and
        // ScriptBase.Init later hands the returned result to LoadAsync.
        return scriptCompiler.CompileScriptAsync(formattedSource, Context, log);
    }

    protected override Task<ScriptRunner> LoadAsync(ScriptCompilationResult scriptCode, IFluentLog log)
    {
        return scriptCompiler.LoadScriptAsync(scriptCode, log);
    }
}
