/*
 * Turns user code into runnable legacy scripts in two asynchronous steps: a Prepare call builds a
 * script context for an action, for a function returning a result, or for a function taking an
 * input and returning a result, and the matching Create call builds the executable from that
 * context, each step writing to the given log.
 */
using System;
using System.Threading.Tasks;
using LorraLia.Scripting.Scaffolding;
using LorraLia.Shared.Model;
using TordaLor.Logging;

namespace LorraLia.Scripting.Services;

[System.Obsolete("Legacy scripting system")]
public interface ILegacyScriptCompilationService
{
    Task<ILegacyScriptContext> PrepareActionScript(string userCode, IEyeContext context, IFluentLog log);
    
    Task<ILegacyScriptContext> PrepareFunctionScript<TResult>(string userCode, IEyeContext context, IFluentLog log);
    
    Task<ILegacyScriptContext> PrepareFunctionScript<T, TResult>(string userCode, IEyeContext context, IFluentLog log);

    Task<ILegacyScriptAction> CreateAction(ILegacyScriptContext scriptCode, IFluentLog log);

    Task<ILegacyScriptFunction<T>> CreateFunction<T>(ILegacyScriptContext scriptCode, IFluentLog log);
        
    Task<ILegacyScriptFunction<T, TResult>> CreateFunction<T, TResult>(ILegacyScriptContext scriptCode, IFluentLog log);
}
