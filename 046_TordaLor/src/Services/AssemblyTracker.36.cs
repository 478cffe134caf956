/*
 * Gathers the current AppDomain's assemblies into a reactive list that callers read through
 * Assemblies. It takes the assemblies already loaded, then keeps adding each one the AssemblyLoad
 * event reports afterwards. Assemblies whose simple name starts with "System" or
 * "CommandLine.CommandLine" are logged and left out. The subscription lives in Anchors, so
 * disposing the tracker stops the tracking.
 */
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> loadedAssemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("AppDomain " + appDomain.FriendlyName);
        Log.Info(
            $"AppDomain: {(new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime })}");
        // Defer delays GetAssemblies until subscription, so the snapshot is taken when the
        // pipeline starts rather than when the observable is built.
        var initial = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var assemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                h => appDomain.AssemblyLoad += h,
                h => appDomain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat emits the whole snapshot first and only then attaches to load events, so earlier
        // assemblies come before later ones.
        initial.Concat(assemblies)
            .Where(x =>
            {
                var name = x.GetName();
                // This is a prefix test, so "System" and "System.Linq" are skipped while
                // "TordaLor" passes.
                if (!name.Name.StartsWith("System") && !name.Name.StartsWith("CommandLine.CommandLine"))
                {
                    return true;
                }

                Log.Debug($"Skipping loading of system assembly {x}");
                return false;
            })
            .Subscribe(
                assembly =>
                {
                    Log.Debug(() => $"Loaded assembly {assembly}");
                    loadedAssemblies.Add(assembly);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => loadedAssemblies;
}
