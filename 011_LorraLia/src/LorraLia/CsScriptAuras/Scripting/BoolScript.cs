/*
 * Builds a script whose executor is a bool-returning function. The formatter first merges this
 * script's source with the scripts it references. The compiler turns that text, together with
 * Context, into a compilation result, and LoadAsync loads that result into the callable function.
 */
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Services;
using TordaLor.Logging;

namespace LorraLia.CsScriptAuras.Scripting;

internal sealed class BoolScript : ScriptBase<IScriptFunction<bool>>
{
    private readonly IScriptSourceFormatter sourceFormatter;
    private readonly IScriptCompiler scriptCompiler;

    public BoolScript(IScriptSourceFormatter sourceFormatter, IScriptCompiler scriptCompiler)
    {
        this.sourceFormatter = sourceFormatter;
        this.scriptCompiler = scriptCompiler;
    }

    protected override Task<ScriptCompilationResult> CompileAsync(IFluentLog log)
    {
        var formattedSource = sourceFormatter.FormatScripts(this);
        return scriptCompiler.CompileFunctionAsync<bool>(formattedSource, Context, log);
    }

    protected override Task<IScriptFunction<bool>> LoadAsync(ScriptCompilationResult scriptCode, IFluentLog log)
    {
        return scriptCompiler.LoadFunctionAsync<bool>(scriptCode, log);
    }
}
