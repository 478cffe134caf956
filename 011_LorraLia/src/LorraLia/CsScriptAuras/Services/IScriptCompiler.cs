using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using TordaLor.Logging;

namespace LorraLia.CsScriptAuras.Services;

/// <summary>
/// Two steps: Prepare wraps user code into a generated script, Compile builds and loads it.
/// </summary>
internal interface IScriptCompiler
{
    Task<ScriptCompilationResult> PrepareScript(string userCode, IEyeContext auraContext, IFluentLog log);

    Task<ScriptCompilationResult> PrepareFunction<TResult>(string userCode, IEyeContext auraContext, IFluentLog log);

    Task<ScriptCompilationResult> PrepareFunction<T, TResult>(string userCode, IEyeContext auraContext, IFluentLog log);

    Task<ScriptRunner> CompileScript(ScriptCompilationResult scriptCode, IFluentLog log);

    Task<IScriptFunction<TResult>> CompileFunction<TResult>(ScriptCompilationResult scriptCode, IFluentLog log);

    Task<IScriptFunction<T1, TResult>> CompileFunction<T1, TResult>(ScriptCompilationResult scriptCode, IFluentLog log);
}
