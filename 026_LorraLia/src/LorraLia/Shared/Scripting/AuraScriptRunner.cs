/*
 * Base class for running an aura script inside its own child Unity container. Run(ct) makes the
 * child container and registers a behavior that assigns this runner's Context to ICanSetContext
 * instances. It then asks the subclass for the sandbox globals, lets the subclass add extensions
 * and runs the script with those globals. The container is disposed once the awaited run ends.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.Extensions;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;
using Unity;

namespace LorraLia.Shared.Scripting;

public abstract class AuraScriptRunner<TResult, TSandbox> : DisposableReactiveObject, ICanSetContext, IHasContext
    where TSandbox : IAuraScriptSandbox
{
    protected abstract TSandbox CreateGlobals(IUnityContainer scriptContainer);

    public IFluentLog Log { get; }

    public IEyeContext Context { get; set; }

    public IAuraScript Script { get; }

    protected virtual void AddExtensions(IUnityContainer scriptContainer) { }

    protected virtual async Task<TResult> Run(TSandbox globals, CancellationToken cancellationToken = default)
    {
        // Ties globals.Cancellation to the caller's token only for the duration of this run; the
        // binding is disposed when the method returns.
        using var scopeReplacement = Bind.To(cancellationToken, () => globals.Cancellation);
        // The script's result is cast to TResult, so any other result type throws
        // InvalidCastException, and a null result throws when TResult is a value type.
        var result = (TResult)await Script.Runner
            .RunAsync(globals, globals.ToString, cancellationToken)
            .ConfigureAwait(false);
        return result;
    }
    
    public async Task<TResult> Run(CancellationToken cancellationToken = default)
    {
        using var scriptContainer = Script.Container.CreateChildContainer();
        // Registered before CreateGlobals, so objects built from the container while the globals
        // are created can receive the Context.
        scriptContainer.RegisterBehavior<ICanSetContext>((ctx, behave) =>
        {
            Log.Debug($"ScriptContainer behavior called for ({ctx}), Service Type: {ctx?.Type}, ImplementationType: {ctx.ImplementationType}, Name: {ctx.Name}");
            if (behave is ICanSetContext canSetContext)
            {
                Log.Debug($"ScriptContainer assigning context for instance of {canSetContext}");
                canSetContext.Context = Context;
            }
            else
            {
                Log.Warn($"ScriptContainerBehavior is only working for classes inheriting ICanSetContext");
            }
        });
        var globals = CreateGlobals(scriptContainer);
        // Runs after CreateGlobals, so extensions are added to the container after the globals
        // already exist.
        AddExtensions(scriptContainer);
        return await Run(globals, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// By default no project properties are read.
    /// </summary>
    public virtual void LoadProperties(EyeProjectProperties projectProperties)
    {
    }

    /// <summary>
    /// By default a new, empty EyeProjectProperties is returned.
    /// </summary>
    public virtual EyeProjectProperties SaveProperties()
    {
        var result = new EyeProjectProperties();
        return result;
    }
}
