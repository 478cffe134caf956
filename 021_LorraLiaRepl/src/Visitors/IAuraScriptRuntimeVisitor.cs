/*
 * Runtime hooks with a priority that run once per load context and once per script instance.
 */
using LorraLia.Repl.Scaffolding;

namespace LorraLia.Repl.Visitors;

public interface IAuraScriptRuntimeVisitor : IDisposable
{
    ScriptVisitorPriority Priority { get; }
    
    Task OneTimeSetupAssemblyLoadContext(IScriptingAssemblyLoadContext scriptingAssemblyLoadContext);
    
    Task<IAuraScriptExecutionTracker> OneTimeSetupScript(object scriptObject, object globals);
}
