/*
 * Two script view models turn user script source into something runnable in two steps.
 * CompileAsync has the source provider assemble text for this script and passes it with Context to
 * the compiler's prepare step. CreateExecutorAsync then hands the resulting
 * ScriptCompilationResult to the compiler's compile step. ActionScript ends with a ScriptRunner
 * and ConditionScript with a bool-returning function; both only forward to their two injected
 * services.
 */
using LorraLia.CsScriptAuras.Services;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using PropertyBinder;

namespace LorraLia.CsScriptAuras.Scripting;

internal sealed class ActionScript : ScriptViewModel<ScriptRunner>
{
    /// <summary>
    /// Despite its name, it is used only to build source text, through BuildSources.
    /// </summary>
    private readonly ScriptSourceProviderBase compilationService;
    /// <summary>
    /// Despite its name, it performs both steps, preparing the source and then compiling it.
    /// </summary>
    private readonly IScriptCompiler scriptStateProvider;

    public ActionScript(ScriptSourceProviderBase compilationService, IScriptCompiler scriptStateProvider)
    {
        this.compilationService = compilationService;
        this.scriptStateProvider = scriptStateProvider;
    }

    protected override System.Threading.Tasks.Task<ScriptCompilationResult> CompileAsync(IFluentLog log)
    {
        // The view model passes itself as the script whose source is built.
        var code = compilationService.BuildSources(this);
        return scriptStateProvider.PrepareScript(code, Context, log);
    }

    protected override System.Threading.Tasks.Task<ScriptRunner> CreateExecutorAsync(ScriptCompilationResult source, IFluentLog log)
    {
        return scriptStateProvider.CompileScript(source, log);
    }
}

/// <summary>
/// Uses the same two steps as ActionScript, but the result is a function returning bool.
/// </summary>
internal sealed class ConditionScript : ScriptViewModel<IScriptFunction<bool>>
{
    private readonly ScriptSourceProviderBase compilationService;
    private readonly IScriptCompiler scriptStateProvider;

    public ConditionScript(ScriptSourceProviderBase compilationService, IScriptCompiler scriptStateProvider)
    {
        this.compilationService = compilationService;
        this.scriptStateProvider = scriptStateProvider;
    }

    protected override System.Threading.Tasks.Task<ScriptCompilationResult> CompileAsync(IFluentLog log)
    {
        var code = compilationService.BuildSources(this);
        return scriptStateProvider.PrepareFunction<bool>(code, Context, log);
    }

    protected override System.Threading.Tasks.Task<IScriptFunction<bool>> CreateExecutorAsync(ScriptCompilationResult source, IFluentLog log)
    {
        return scriptStateProvider.CompileFunction<bool>(source, log);
    }
}
