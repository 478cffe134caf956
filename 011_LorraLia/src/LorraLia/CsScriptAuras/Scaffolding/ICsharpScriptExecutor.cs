/*
 * Defines the contract for running a C# script asynchronously to a result of type T, exposing its
 * running flag, an observable script log, a logger and init-set context objects.
 */
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Scripting.Api;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Scaffolding;

public interface ICsharpScriptExecutor<T>: IDisposableReactiveObject, IHasError
{
    IFluentLog Log { get; }
    
    bool IsRunning { get; }
    
    IObservableList<string> ScriptLog { get; }
    
    Task<T> Run(CancellationToken cancellationToken);

    #region Context
    
    /// <summary>
    /// These init-only properties can be set only while the executor is being constructed or
    /// initialized, and cannot be reassigned afterwards.
    /// </summary>
    IEyeContext Context { get; init; }
    
    IAuraTreeScriptingApi AuraTree { get; init; }
    
    IVariablesScriptingApi Variables { get; init; }

    #endregion
}
