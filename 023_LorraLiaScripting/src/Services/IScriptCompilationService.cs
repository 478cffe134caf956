/*
 * Legacy two-step pipeline. The Prepare methods turn user code and an eye context into a script
 * context. The Create methods take such a context and build an action or function executor. Each
 * step logs through the supplied log.
 */
using System.Threading.Tasks;
using LorraLia.Scripting.Scaffolding;
using LorraLia.Shared.Model;
using TordaLor.Logging;

namespace LorraLia.Scripting.Services;

[System.Obsolete("Legacy scripting system")]
public interface IScriptCompilationService
{
    Task<IScriptContext> PrepareActionScript(string userCode, IEyeContext context, IFluentLog log);

    Task<IScriptContext> PrepareFunctionScript<TResult>(string userCode, IEyeContext context, IFluentLog log);
    
    Task<IScriptContext> PrepareFunctionScript<T, TResult>(string userCode, IEyeContext context, IFluentLog log);
    
    /// <summary>
    /// The parameter named scriptCode is a whole script context, not a code string.
    /// </summary>
    Task<IScriptAction> CreateAction(IScriptContext scriptCode, IFluentLog log);

    Task<IScriptFunction<T>> CreateFunction<T>(IScriptContext scriptCode, IFluentLog log);
    
    Task<IScriptFunction<T, TResult>> CreateFunction<T, TResult>(IScriptContext scriptCode, IFluentLog log);
}
