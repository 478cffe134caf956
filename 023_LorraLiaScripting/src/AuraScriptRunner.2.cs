/*
 * Part of a script runner that exposes its log, context, script, child container and logging
 * events, and runs the script against a cached globals object, leaving creation of the sandbox
 * globals to subclasses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Repl.Nuget;
using LorraLia.Scripting.Api;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Scripting;

public abstract partial class AuraScriptRunner<TResult, TSandbox> : DisposableReactiveObject, ICanSetContext, IHasContext, IAuraScriptRunner where TSandbox: IAuraScriptSandbox
{
    public IFluentLog Log { get; }

    public IEyeContext Context { get; set; }

    public IAuraScript Script { get; }

    public IUnityContainer ChildContainer { get; }

    public IObservable<AuraEvent> LoggingEvents => loggingEvents;

    /// <summary>
    /// Unity fills this by property injection when the runner is resolved.
    /// </summary>
    [Dependency]
    public INuGetResolver NuGetResolver { get; init; }

    public Task<TResult> Run(CancellationToken cancellationToken = default)
    {
        // Passes the cached globals to the overload that takes them.
        return Run(cachedGlobals, cancellationToken);
    }

    public Task<IScriptingApiContext> GetOrCreateContext(CancellationToken cancellationToken = default)
    {
        // Builds nothing and ignores the token; the cached globals come back in an already
        // completed task.
        return Task.FromResult<IScriptingApiContext>(cachedGlobals);
    }

    protected abstract TSandbox CreateGlobals(IUnityContainer scriptContainer);

    /// <summary>
    /// Adds nothing by default; overrides can register extra services in the script container.
    /// </summary>
    protected virtual void AddExtensions(IUnityContainer scriptContainer)
    {
    }
}
