using System;
using System.Linq;
using TordaLor.Scaffolding;
using Unity;
using Unity.Resolution;

namespace LorraLia.Scripting.Api;

/// <summary>
/// The sandbox's container: the script container it was resolved from (one per script run), so what is
/// registered here lives as long as that run.
/// </summary>
public partial class AuraScriptSandbox
{
    public AuraScriptSandbox()
    {
        Log = GetType().PrepareLogger();
    }

    [Dependency]
    public IUnityContainer Container { get; init; }

    /// <summary>
    /// Resolves the type with the given values as its dependencies, each matched by its runtime type.
    /// </summary>
    public object GetService(Type type, params object[] parameters)
    {
        var overrides = parameters.Select(x => (ResolverOverride) new DependencyOverride(x.GetType(), x)).ToArray();
        var result = Container.Resolve(type, overrides);
        LogService(type, result);
        return result;
    }

    /// <summary>
    /// Hook for derived sandboxes that take something from an added API context; the base takes nothing.
    /// </summary>
    protected virtual void InitializeContext(IUnityContainer container, IScriptingApiContext context)
    {
    }

    private IAuraScriptSandbox RegisterTransient(Type registrationType, Action<IUnityContainer> registration)
    {
        Log.Debug($"Registering {registrationType} in the script container");
        return RegisterTransient(registration);
    }

    private IAuraScriptSandbox RegisterTransient(Action<IUnityContainer> registration)
    {
        registration(Container);
        return this;
    }

    private void LogService(Type type, object service)
    {
        Log.Debug($"Resolved {type}: {service}");
    }
}
