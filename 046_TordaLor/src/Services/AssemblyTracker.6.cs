/*
 * Keeps a growing list of the current app domain's assemblies. It first replays those already
 * loaded, then follows the AssemblyLoad event for each later one, skips any whose name counts as
 * code-generated, and appends the rest. The subscription is added to Anchors, so it lives until
 * the tracker is disposed.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
///     Create this service and keep alive during application lifetime
///     It subscribes to all Assembly Loaded events of a current app domain, and all new events
/// </summary>
internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("AppDomain: " + appDomain.FriendlyName);
        Log.Info($"AppDomain: {new { AppDomain = appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime } }");

        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // pipeline below subscribes, not when this line runs.
        var appDomainAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var appDomainAssemblies2 = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x, x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);
        // Concat attaches the AssemblyLoad handler only after the snapshot sequence completes, so
        // already-loaded assemblies are added first.
        appDomainAssemblies
            .Concat(appDomainAssemblies2)
            .Where(
                assembly =>
                {
                    var assemblyName = assembly.GetName();
                    // Rejected assemblies are logged at debug level and never reach the list.
                    if (assemblyName.IsCodeGenerated())
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Excluding assembly {assemblyName} as a sub-classed one | {assembly}");
                        return false;
                    }

                    return true;
                })
            .Subscribe(
                assembly =>
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Tracked assembly: {assembly}");
                    assemblies.Add(assembly);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
