/*
 * Collects the assemblies of the current app domain into a reactive list that is exposed
 * read-only. The constructor first emits the assemblies already loaded, then each one loaded
 * afterwards through the AssemblyLoad event. Every assembly passes through a name filter before it
 * is added. The subscription is tied to Anchors, so disposing the tracker stops the tracking.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> _assemblies = new();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Current app domain: {domain.FriendlyName}");
        Log.Info($"[AT] App domain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        // Defer runs GetAssemblies only at subscription time. Concat emits that snapshot first and
        // only then subscribes to AssemblyLoad.
        Observable.Defer(() => domain.GetAssemblies().ToObservable()) // force initial assemblies
            .Concat(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h).Select(x => x.EventArgs.LoadedAssembly))
            .Where(FilterAssembly)
            .Subscribe(AddAssembly)
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => _assemblies;

    private bool FilterAssembly(Assembly assembly)
    {
        var name = assembly.GetName();
        // For example, "PoeShared" or "Bindings.Foo" is skipped, while "System.Linq" is kept.
        if (name.Name.StartsWith("Poe") || name.Name.StartsWith("Bindings"))
        {
            // The guard avoids building the message string when debug logging is off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[AT] Skipping assembly: {assembly}");
            }

            return false;
        }

        return true;
    }

    private void AddAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[AT] Registering assembly: {assembly}");
        }

        _assemblies.Add(assembly);
    }
}
